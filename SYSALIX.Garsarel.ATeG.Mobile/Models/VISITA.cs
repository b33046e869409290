/*
 * Visit row of the VISITA table, with reference date, period, links to activity, property,
 * project, producer and technician, and nullable check-in and check-out times and coordinates.
 * Three flags go through BoolConverter when read or written as JSON. RELATORIO_MENSAL is excluded
 * from JSON altogether. VW_VISITA adds producer and property names, a period label and a colour
 * for display.
 */
using SYSALIX.Garsarel.ATeG.Mobile.Api.Converters;
using SYSALIX.Garsarel.ATeG.Mobile.Database;
using Newtonsoft.Json;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [SQLite.Table("VISITA")]
    public class VISITA : Database.EntityBase
    {
        public DateTime DAT_VISITA { get; set; }
        public DateTime DAT_REFERENCIA { get; set; }
        public string NU_PERIODO { get; set; }
        public Guid? COD_ATIVIDADE { get; set; }
        public Guid? COD_PROPRIEDADE { get; set; }
        public Guid? COD_PROJETO { get; set; }
        public Guid? COD_PRODUTOR { get; set; }
        public Guid? COD_TECNICO { get; set; }
        public DateTime? DAT_CHECKIN { get; set; }
        public double? NU_LAT_CHECKIN { get; set; }
        public double? NU_LNG_CHECKIN { get; set; }
        public DateTime? DAT_CHECKOUT { get; set; }
        public double? NU_LAT_CHECKOUT { get; set; }
        public double? NU_LNG_CHECKOUT { get; set; }
        public int? NU_ORDEM_VISITA { get; set; }

        [JsonIgnore()]
        public bool RELATORIO_MENSAL { get; set; }

        [JsonConverter(typeof(BoolConverter))]
        public bool FLG_COLETA_DADOS { get; set; }

        [JsonConverter(typeof(BoolConverter))]
        public bool FLG_RETORNO { get; set; }

        [JsonConverter(typeof(BoolConverter))]
        public bool FLG_PRIMEIRA_VISITA { get; set; }
        public int? FLG_ORIGEM { get; set; }

        /// <summary>
        /// Derived from DAT_REFERENCIA on every read and never null despite the int? type; a
        /// reference date in March gives 3. Json.NET also serializes these read-only properties.
        /// </summary>
        public int? NUM_MES_REFERENCIA { get { return DAT_REFERENCIA.Month; } }
        public int? NUM_ANO_REFERENCIA { get { return DAT_REFERENCIA.Year; } }
    }

    /// <summary>
    /// Adds display-only fields; LB_COLOR uses the Xamarin.Forms Color type.
    /// </summary>
    public class VW_VISITA : VISITA
    {
        public string DSC_NOME { get; set; }
        public string NM_IMOVEL { get; set; }
        public string LB_PERIODO { get; set; }
        public Xamarin.Forms.Color LB_COLOR { get; set; }
    }
}
