/*
 * Deserialization target for the dynamic overlay reply. TextOverlay reads the overlay list held in
 * the data member.
 */
using Newtonsoft.Json;

namespace PelreTro.Utility
{
    public class TextOverlayData
    {
        [JsonProperty(PropertyName = "apiVersion")]
        public string apiVersion { get; set; }

        [JsonProperty(PropertyName = "data")]
        public OverlayArrays dataValue { get; set; }

        [JsonProperty(PropertyName = "method")]
        public string method { get; set; }
    }
}
