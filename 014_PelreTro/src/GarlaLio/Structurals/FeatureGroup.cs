using Newtonsoft.Json;

namespace GarlaLio.Structurals
{
    /// <summary>
    /// Named group in the feature tree; it holds features and subgroups, so the tree can nest to
    /// any depth.
    /// </summary>
    public class FeatureGroup
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        [JsonProperty("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }
    }
}
