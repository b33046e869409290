using Newtonsoft.Json;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Converters
{
    /// <summary>
    /// Lê como bool as flags que o servidor envia: um bool JSON, e nulo como false. Escreve um bool JSON.
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType != JsonToken.Null && (bool)reader.Value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value);
        }
    }
}
