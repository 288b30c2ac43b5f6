/*
 * Immutable map position read from JSON, where the lat and lng values become Latitude and
 * Longitude.
 */
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdGeoLocation
    {
        [JsonConstructor]
        public SdGeoLocation(double lat, double lng)
        {
            Latitude = lat;
            Longitude = lng;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
