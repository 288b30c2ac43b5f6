using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    /// <summary>
    /// Map position in decimal degrees, taken from the JSON "lat" and "lng" fields.
    /// </summary>
    public class SdGeoLocation
    {
        [JsonConstructor]
        public SdGeoLocation(double lat, double lng)
        {
            Latitude = lat;
            // The property name is spelled Longitute; any code reading it must use that spelling.
            Longitute = lng;
        }

        public double Latitude { get; }
        public double Longitute { get; }
    }
}
