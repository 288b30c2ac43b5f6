/*
 * Reply whose data maps each locale key to its feature group.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    public class RequestAllFeaturesResponse : BaseResponse
    {
        [JsonProperty("data")]
        public Dictionary<string, FeatureGroup> Data { get; set; }
    }
}
