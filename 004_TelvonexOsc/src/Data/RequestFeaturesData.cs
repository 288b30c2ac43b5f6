/*
 * Holds the single feature group returned by the older features request.
 */
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestFeaturesData
    {
        [JsonProperty("featureDescription")]
        public FeatureGroup FeatureDescription { get; set; }
    }
}
