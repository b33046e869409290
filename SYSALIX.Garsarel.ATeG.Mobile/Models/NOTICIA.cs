/*
 * News item with integer code, title, content, publication time and an active flag, on
 * Database.EntityBase.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    public class NOTICIA : Database.EntityBase
    {
        public int COD_NOTICIA { get; set; }
        public string NM_TITULO { get; set; }
        public string DSC_CONTEUDO { get; set; }
        public DateTime DAT_PUBLICACAO { get; set; }
        public bool FLG_ATIVO { get; set; }
    }
}
