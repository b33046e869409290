/*
 * Row type that sqlite-net maps to the ARQUIVO_VISITA table and that Newtonsoft.Json serializes,
 * plus vwArquivoVisita, which adds two boolean flags to the same columns.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Models
{
    [Table("ARQUIVO_VISITA")]
    public class ARQUIVO_VISITA : Database.EntityBase
    {
        public int? COD_ARQUIVO_VISITA { set; get; }
        public Guid COD_VISITA { set; get; }
        public int COD_TIPO_ARQUIVO_VISITA { set; get; }
        public string NOM_ARQUIVO { set; get; }
        public string DSC_LEGENDA { set; get; }
        public string DSC_PATH { set; get; }
        public string DSC_MIME_TYPE { set; get; }
        public string BASE64 { set; get; }
        public double NUM_LATITUDE { set; get; }
        public double NUM_LONGITUDE { set; get; }
        public int? NU_CLASSIFICACAO { set; get; }

        /// <summary>
        /// Newtonsoft.Json skips this property both when serializing and when deserializing, while
        /// sqlite-net still maps it as a column.
        /// </summary>
        [JsonIgnore]
        public int? FLG_ORIGEM { get; set; }
    }

    public class vwArquivoVisita : ARQUIVO_VISITA
    {
        public bool didNotImage { get; set; }
        public bool didImage { get; set; }
    }
}
