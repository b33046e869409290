using Newtonsoft.Json;
using System;

namespace SYSALIX.Garsarel.ATeG.Mobile.Api.Converters
{
    /// <summary>
    /// Lê como bool os formatos que o servidor usa para flags: true/false, números 0/1 e os textos
    /// "true"/"false", "S"/"N", "1"/"0". Nulo é lido como false. Escreve sempre um bool JSON.
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool) || objectType == typeof(bool?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return false;
                case JsonToken.Boolean:
                    return (bool)reader.Value;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return Convert.ToDecimal(reader.Value) != 0m;
                case JsonToken.String:
                    string texto = ((string)reader.Value).Trim().ToUpperInvariant();
                    if (texto == "TRUE" || texto == "S" || texto == "1")
                        return true;
                    if (texto == "FALSE" || texto == "N" || texto == "0" || texto == "")
                        return false;
                    throw new JsonSerializationException($"Valor '{reader.Value}' não pode ser convertido para bool ({reader.Path}).");
                default:
                    throw new JsonSerializationException($"Token {reader.TokenType} não pode ser convertido para bool ({reader.Path}).");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteValue(false);
            else
                writer.WriteValue((bool)value);
        }
    }
}
