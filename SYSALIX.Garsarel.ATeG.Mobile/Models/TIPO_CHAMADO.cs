/*
 * Call type with its description and the code and description of its grouping type.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("TIPO_CHAMADO")]
    public class TIPO_CHAMADO : Database.EntityBase
    {
        public int COD_TIPO_CHAMADO { get; set; }
        public string DSC_TIPO_CHAMADO { get; set; }
        public int COD_TIPO_CHAMADO_AGRUPADOR { get; set; }
        public string DSC_TIPO_CHAMADO_AGRUPADOR { get; set; }
    }
}
