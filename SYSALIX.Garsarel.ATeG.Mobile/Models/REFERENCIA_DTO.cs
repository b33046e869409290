using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    /// <summary>
    /// A reference month. DAT_REFERENCIA is built from the month and year fields when both are
    /// set, and built again when either changes.
    /// </summary>
    public class REFERENCIA_DTO
    {
        public int? NU_MES_REFERENCIA { get; set; }
        public int? NU_ANO_REFERENCIA { get; set; }
        private DateTime? _datReferencia { get; set; } = null;
        public DateTime? DAT_REFERENCIA
        {
            get
            {
                if (_datReferencia == null || _datReferencia.Value.Month != NU_MES_REFERENCIA || _datReferencia.Value.Year != NU_ANO_REFERENCIA)
                {
                    _datReferencia = null;
                    if (NU_MES_REFERENCIA != null)
                    {
                        if (NU_ANO_REFERENCIA != null)
                        {
                            // Always day 1. Month 4 and year 2024 give 1 April 2024. A month
                            // outside 1–12 throws.
                            _datReferencia = new DateTime((int)NU_ANO_REFERENCIA, (int)NU_MES_REFERENCIA, 1);
                        }
                    }
                }
                return _datReferencia;
            }
            set
            {
                _datReferencia = value;
                // A null date clears the month and year too.
                NU_MES_REFERENCIA = _datReferencia?.Month;
                NU_ANO_REFERENCIA = _datReferencia?.Year;
            }
        }

        /// <summary>
        /// Null when no date can be built; otherwise, for example, "04/2024".
        /// </summary>
        public string LABEL { get { return DAT_REFERENCIA?.ToString("MM/yyyy"); } }
        public string LABEL_VISITA { get; set; }
        public DateTime? DAT_VISITA { get; set; }
        public DateTime? DAT_RETORNO { get; set; }
        public bool FLG_RETORNO { get; set; }
        public bool disabled { get; set; }
        public bool enabled { get; set; }
        public string COLOR { get; set; }
    }
}
