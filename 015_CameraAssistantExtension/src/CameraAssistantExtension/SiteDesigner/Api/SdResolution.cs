/*
 * Immutable width-by-height pair read from JSON.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    [System.ComponentModel.Localizable(false)]
    public class SdResolution
    {
        [JsonConstructor]
        public SdResolution(int horizontal, int vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        public int Horizontal { get; }
        public int Vertical { get; }

        public override string ToString()
        {
            // For example, 1920 and 1080 give "1920x1080". The attribute on the class marks this
            // text as not for translation.
            return $"{Horizontal}x{Vertical}";
        }
    }
}
