/*
 * Municipality row of the MUNICIPIO table, keyed by integer COD_MUNICIPIO, with state code and
 * name and an optional sync time.
 */
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("MUNICIPIO")]
    public class MUNICIPIO
    {
        [SQLite.PrimaryKey]
        public int COD_MUNICIPIO { get; set; }
        public string NOM_MUNICIPIO { get; set; }
        public string SIGLA_UF { get; set; }
        public string NOME_UF { get; set; }
        public DateTime? DAT_SINCRONIZACAO { get; set; }
    }
}
