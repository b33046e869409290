/*
 * Navigation menu entry. The constructor picks a default page: frmNoticiaLista when
 * ComponentsFunctions.IsUsuarioComum() returns true, otherwise frmAgendaLista. The check runs once
 * per instance, and callers may overwrite TargetType afterwards.
 */
using SYSALIX.Garsarel.ATeG.Mobile.CustomComponents;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models.Sistema
{
    public class MainPageMenuItem
    {
        public MainPageMenuItem()
        {
            if (ComponentsFunctions.IsUsuarioComum())
                TargetType = typeof(SYSALIX.Garsarel.ATeG.Mobile.Views.Noticia.frmNoticiaLista);
            else
                TargetType = typeof(SYSALIX.Garsarel.ATeG.Mobile.Views.Visita.frmAgendaLista);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
    }
}
