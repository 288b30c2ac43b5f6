/*
 * Reads nullable DateTime values from JSON, treating blank strings and JSON null as no value and
 * parsing other strings with DateTime.Parse. When enforceUtc is set, each value must carry a known
 * Kind and is converted to UTC. WriteJson throws, so the converter only serves reading.
 */
using System;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Persistence.Json
{
    public class EmptyStringToNullableDateTimeJsonConverter : JsonConverter<DateTime?>
    {
        private readonly bool enforceUtc;
        public EmptyStringToNullableDateTimeJsonConverter(bool enforceUtc)
        {
            this.enforceUtc = enforceUtc;
        }
        public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            DateTime? returnValue;

            if (reader.TokenType == JsonToken.String)
            {
                var input = reader.Value?.ToString();

                if (string.IsNullOrWhiteSpace(input))
                {
                    returnValue = null;
                }
                else
                {
                    returnValue = DateTime.Parse(input);
                }
            }
            else if(reader.TokenType == JsonToken.Null)
            {
                returnValue = null;
            }    
            else
            {
                // Tokens other than strings and null, such as a Date token, go back to the
                // serializer.
                returnValue = serializer.Deserialize<DateTime?>(reader);
            }

            // With enforceUtc, "2021-03-04T10:00:00+02:00" parses as local time and leaves here as
            // 08:00 UTC, while "2021-03-04T10:00:00" has no offset, is Unspecified and throws.
            if(returnValue.HasValue && enforceUtc)
            {
                if(returnValue.Value.Kind == DateTimeKind.Unspecified)
                {
                    throw new FormatException("DateTime.Kind cannot be Unspecified");
                }

                returnValue = returnValue.Value.ToUniversalTime();
            }

            return returnValue;
        }

        public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
