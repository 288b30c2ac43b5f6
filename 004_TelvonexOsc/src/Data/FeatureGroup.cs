/*
 * A feature group as the device's JSON describes it, read with Newtonsoft.Json. It holds features
 * and nested groups to any depth, and both lists start empty when their key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telvonex.Osc.Data
{
    /// <summary>
    /// A group of features, which can hold further groups.
    /// </summary>
    public class FeatureGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        /// <summary>
        /// StringEnumConverter matches the EnumMember texts, so "disabled" reads as Disabled.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("status")]
        public FeatureStatus Status { get; set; }

        [JsonProperty("features")]
        public List<Feature> Features { get; set; } = new List<Feature>();

        [JsonProperty("featureGroups")]
        public List<FeatureGroup> FeatureGroups { get; set; } = new List<FeatureGroup>();
    }
}
