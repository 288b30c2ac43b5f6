/*
 * Top level of a feature document: names, plus features that can sit directly here or inside
 * groups, which can hold further groups.
 */
using Newtonsoft.Json;

namespace GarlaLio.Structurals
{
    public class FeatureDescription
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("niceName")]
        public string NiceName { get; set; }

        [JsonProperty("featureGroups")]
        public FeatureGroup[] FeatureGroups { get; set; }

        [JsonProperty("features")]
        public Feature[] Features { get; set; }
    }
}
