/*
 * Key-value row; CHAVE is the primary key, so each key holds one VALOR.
 */
namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("SISTEMA")]
    public class SISTEMA
    {
        [SQLite.PrimaryKey]
        public string CHAVE { get; set; }
        public string VALOR { get; set; }
    }
}
