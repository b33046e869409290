/*
 * Shape of the JSON inside a property QR code. Any GUID missing from that JSON stays Guid.Empty,
 * and the helper then builds no link for it.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    public class QR_PROPRIEDADE
    {
        public Guid COD_PROPRIEDADE { get; set; }
        public Guid COD_PRODUTOR { get; set; }
        public int COD_TECNICO { get; set; }
        public string NM_IMOVEL { get; set; }
        public string DSC_PRODUTOR { get; set; }
        public string FLG_SEXO { get; set; }
        public Guid COD_PROPRIEDADE_ATIVIDADE { get; set; }
        public Guid COD_ATIVIDADE { get; set; }
        public Guid COD_PROPRIEDADE_USUARIO { get; set; }
        public Guid COD_CATEGORIA { get; set; }
    }
}
