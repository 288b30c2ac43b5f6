/*
 * Shapes for Json.NET to read or write an overlay description: image file names, image overlays,
 * and text overlay entries. The JsonProperty attributes bind camelCase JSON keys to the members.
 * Because size and position are typed object, Json.NET fills them with whatever JSON token it
 * finds, so code using them must check the runtime type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PelreTro.Utility
{
    public class OverlayArrays
    {
        [JsonProperty("imageFiles")]
        public List<string> imageFiles { get; set; }

        [JsonProperty("imageOverlays")]
        public List<string> imageOverlays { get; set; }

        [JsonProperty("textOverlays")]
        public List<TextOverlayJson> textOverlays { get; set; }
    }

    public class TextOverlayJson
    {
        /// <summary>
        /// The JSON key "text" is bound to textToShow, so renaming the property does not change the
        /// wire format.
        /// </summary>
        [JsonProperty("text")]
        public string textToShow { get; set; }
        [JsonProperty("fontSize")]
        public int fontSize { get; set; }
        [JsonProperty("size")]
        public object size { get; set; }
        [JsonProperty("textLength")]
        public int textLength { get; set; }
        [JsonProperty("position")]
        public object position { get; set; }
        [JsonProperty("visible")]
        public bool visible { get; set; }
    }
}
