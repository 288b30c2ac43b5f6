/*
 * Immutable zip stream options from JSON: default and maximum GOP lengths, GOP and FPS mode names
 * as strings, and an integer zip strength. No value is checked or converted.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdZipStream
    {
        [JsonConstructor]
        public SdZipStream(int gopDefault, int gopMax, string gopMode, string fpsMode, int zipStrength)
        {
            GopDefault = gopDefault;
            GopMax = gopMax;
            GopMode = gopMode;
            FpsMode = fpsMode;
            ZipStrength = zipStrength;
        }

        public int GopDefault { get; }
        public int GopMax { get; }
        public string GopMode { get; }
        public string FpsMode { get; }
        public int ZipStrength { get; }
    }
}
