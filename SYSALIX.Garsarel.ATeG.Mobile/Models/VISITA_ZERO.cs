/*
 * VISITA_ZERO stores a check-in time and coordinates with an optional COD_VISITA. VW_VISITA_ZERO
 * is a flat view adding names and visit dates, with two flags decided by that code.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("VISITA_ZERO")]
    public class VISITA_ZERO : EntityBase
    {
        public Guid? COD_VISITA { get; set; }
        public DateTime DAT_CHECKIN { get; set; }
        public double? NU_LAT_CHECKIN { get; set; }
        public double? NU_LNG_CHECKIN { get; set; }
    }

    public class VW_VISITA_ZERO
    {
        /// <summary>
        /// Declared directly because this view class does not derive from EntityBase.
        /// </summary>
        public Guid ROWID { get; set; }
        public Guid? COD_VISITA { get; set; }
        public DateTime DAT_CHECKIN { get; set; }
        public string DSC_NOME { get; set; }
        public string NM_IMOVEL { get; set; }
        public DateTime DAT_VISITA { get; set; }
        public DateTime DAT_REFERENCIA { get; set; }

        /// <summary>
        /// True only when COD_VISITA is neither null nor Guid.Empty. A null or empty code gives
        /// false here and true in isVisitaZero.
        /// </summary>
        public bool isVisita
        {
            get
            {
                if (COD_VISITA != null)
                    if (COD_VISITA != Guid.Empty)
                    {
                        return true;
                    }
                return false;
            }
        }
        /// <summary>
        /// Exact complement of isVisita for every value of COD_VISITA.
        /// </summary>
        public bool isVisitaZero
        {
            get
            {
                if (COD_VISITA != null)
                    if (COD_VISITA != Guid.Empty)
                    {
                        return false;
                    }
                return true;
            }
        }
    }
}
