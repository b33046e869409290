/*
 * Call situation with integer code, description, active flag and a colour string.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("SITUACAO_CHAMADO")]
    public class SITUACAO_CHAMADO : Database.EntityBase
    {
        public int COD_SITUACAO_CHAMADO { get; set; }
        public string DSC_SITUACAO { get; set; }
        public bool FLG_ATIVO { get; set; }
        public string DSC_COR { get; set; }
    }
}
