/*
 * Serializable wrapper around a SafeEnum of KnownColor, stored under the key "Color" for both
 * Json.NET and DataContract serialization.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Persistence.Json;
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [Localizable(false)]
    public class ColorDescriptor
    {
        /// <summary>
        /// The same SafeEnumConverter sits on the constructor parameter and on the property, so
        /// Json.NET uses it both when reading and when writing.
        /// </summary>
        [JsonConstructor]
        public ColorDescriptor([JsonProperty("Color"), JsonConverter(typeof(SafeEnumConverter<KnownColor>))] SafeEnum<KnownColor> knownColor)
        {
            KnownColor = knownColor;
        }

        [JsonConverter(typeof(SafeEnumConverter<KnownColor>))]
        [DataMember(Name = "Color")]
        public SafeEnum<KnownColor> KnownColor { get; }
    }
}
