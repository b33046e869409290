/*
 * Row type that sqlite-net maps to the CHAMADO table, holding integer codes and a message text.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using SQLite;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [Table("CHAMADO")]
    public class CHAMADO : EntityBase
    {
        public int COD_CHAMADO { get; set; }
        public int COD_TIPO_CHAMADO { get; set; }
        public int COD_ASSUNTO_CHAMADO { get; set; }
        public string DSC_MENSAGEM { get; set; }
        public int COD_SITUACAO_CHAMADO { get; set; }
        public int COD_REGIONAL { get; set; }
        public int COD_NATUREZA_CHAMADO { get; set; }
    }

    /// <summary>
    /// Has the same columns plus four strings, which are filled when a query returns columns with
    /// these names alongside the CHAMADO row.
    /// </summary>
    public class vwCHAMADO : CHAMADO
    {
        public string DSC_SITUACAO { get; set; }
        public string DSC_COR { get; set; }
        public string DSC_TIPO_CHAMADO { get; set; }
        public string DSC_ASSUNTO { get; set; }
    }
}
