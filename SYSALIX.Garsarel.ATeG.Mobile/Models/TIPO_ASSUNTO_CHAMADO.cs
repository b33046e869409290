/*
 * Call subject with its description and the integer code of its call type.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("TIPO_ASSUNTO_CHAMADO")]
    public class TIPO_ASSUNTO_CHAMADO : Database.EntityBase
    {
        public int COD_ASSUNTO_CHAMADO { get; set; }
        public string DSC_ASSUNTO { get; set; }
        public int COD_TIPO_CHAMADO { get; set; }
    }
}
