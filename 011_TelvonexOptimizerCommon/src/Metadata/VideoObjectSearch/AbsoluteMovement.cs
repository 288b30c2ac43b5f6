/*
 * Serializable speed statistics, exposed as SpeedMetersPerSecond but written under the key "Speed"
 * by both Json.NET and DataContract serializers.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [Localizable(false)]
    public class AbsoluteMovement
    {
        /// <summary>
        /// Json.NET binds the "Speed" field to this parameter through its JsonProperty name.
        /// </summary>
        [JsonConstructor]
        public AbsoluteMovement([JsonProperty("Speed")] Measurement speedMetersPerSecond)
        {
            SpeedMetersPerSecond = speedMetersPerSecond;
        }

        [DataMember(Name = "Speed")]
        public Measurement SpeedMetersPerSecond { get; }
    }
}
