/*
 * Json.NET converter that returns float tokens exactly as the reader produced them and writes
 * numbers either unchanged or rounded to a fixed count of decimals.
 */
using System;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Persistence.Json
{
    /// <summary>
    /// The purpose of this converter is to preserve the exact textual float representation of the data.
    /// </summary>
    class FloatConverter : JsonConverter
    {
        /// <summary>
        /// -1 means no rounding; any value from 0 up turns rounding on in WriteJson.
        /// </summary>
        private int decimals = -1;

        public FloatConverter()
        {

        }
        public FloatConverter(int decimals)
        {
            this.decimals = decimals;
        }
        public override bool CanRead => true;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Integer, string and null tokens are rejected, so a JSON 1 fails where 1.0 passes.
            if (reader.TokenType != JsonToken.Float)
                throw new JsonSerializationException("Float is expected");

            return reader.Value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Math.Round here uses the default to-even midpoint rule, so with 2 decimals 3.14159
            // becomes 3.14 and 0.125 becomes 0.12.
            if (this.decimals > -1)
            {
                if (value is float)
                {
                    writer.WriteValue(Math.Round((float)value, this.decimals));
                }
                else if (value is double)
                {
                    writer.WriteValue(Math.Round((double)value, this.decimals));
                }
                else if (value is decimal)
                {
                    writer.WriteValue(Math.Round((decimal)value, this.decimals));
                }
                else
                {
                    throw new NotSupportedException(string.Format("Type {0} not supported", value.GetType()));
                }
            } else
            {
                writer.WriteValue(value);
            }

        }

        public override bool CanConvert(Type objectType)
        {
            // Json.NET picks this converter from a converter list only for double; use through an
            // attribute bypasses this check.
            return objectType == typeof(double);
        }
    }
}
