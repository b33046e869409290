/*
 * Recommendation attached to a visit, stored in REL_VISITA_RECOMENDACAO with its period and
 * optional indicator, situation and group codes.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using Newtonsoft.Json;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("REL_VISITA_RECOMENDACAO")]
    public class REL_VISITA_RECOMENDACAO : Database.EntityBase
    {
        public int COD_REL_VISITA_RECOMENDACAO { get; set; }
        public DateTime DAT_PERIODO_INICIAL { get; set; }
        public DateTime DAT_PERIODO_FINAL { get; set; }
        public Guid? COD_INDICADOR { get; set; }
        public Guid? COD_REL_VIS_SITUACAO_RECOMENDA { get; set; }
        /// <summary>
        /// JsonIgnore keeps this code and DSC_RECOMENDACAO out of JSON in both directions, while
        /// they remain ordinary properties for the local table.
        /// </summary>
        [JsonIgnore()]
        public Guid COD_RECOMENDACAO { get; set; }
        public Guid? COD_GRUPO_RECOMENDACAO { get; set; }
        [JsonIgnore()]
        public string DSC_RECOMENDACAO { get; set; }
        public Guid COD_VISITA { get; set; }
    }
}
