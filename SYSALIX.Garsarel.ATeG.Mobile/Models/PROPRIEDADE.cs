/*
 * PROPRIEDADE maps the property table and takes its ROWID key from Database.EntityBase.
 * vwPROPRIEDADE adds two selection flags for list display.
 */
using SQLite;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [Table("PROPRIEDADE")]
    public class PROPRIEDADE : Database.EntityBase
    {
        public string DSC_NOME { get; set; }
        public string NM_IMOVEL { get; set; }
        public string NM_ATIVIDADE { get; set; }
        /// <summary>
        /// Coordinates are nullable, so a property without a position stores NULL rather than 0.
        /// </summary>
        public double? DSC_LATITUDE { get; set; }
        public double? DSC_LONGITUDE { get; set; }
        public Guid? COD_ATIVIDADE { get; set; }
        public Guid? COD_PROJETO { get; set; }
        public Guid? COD_PRODUTOR { get; set; }
        public DateTime? DAT_INICIO { get; set; }
        public DateTime? DAT_TERMINO { get; set; }
    }

    /// <summary>
    /// Marked and notMarked are two separately settable values; nothing here keeps them opposite.
    /// </summary>
    public class vwPROPRIEDADE : PROPRIEDADE
    {
        public bool Marked { get; set; }
        public bool notMarked { get; set; }
    }
}
