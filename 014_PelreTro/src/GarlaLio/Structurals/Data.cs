/*
 * data wrapper that holds the feature description inside a Root document.
 */
using Newtonsoft.Json;

namespace GarlaLio.Structurals
{
    public class Data
    {
        [JsonProperty("featureDescription")]
        public FeatureDescription FeatureDescription { get; set; }
    }
}
