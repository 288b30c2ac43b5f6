using System;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.Persistence.Json
{
    /// <summary>
    /// Writes a SafeEnum as its text and reads any text back, also one that names no member.
    /// </summary>
    public class SafeEnumConverter<T> : JsonConverter where T : struct, Enum
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(SafeEnum<T>);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : new SafeEnum<T>(Convert.ToString(reader.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((SafeEnum<T>)value)?.Text);
        }
    }
}
