/*
 * One mounting position on an SdMap: its Height, its own Id, an ItemId, a geographic Location and
 * the list of image sensors. All values are taken as given from JSON, with no defaults for missing
 * lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdInstallationPoint
    {
        [JsonConstructor]
        public SdInstallationPoint(double height, string id, string itemId, SdGeoLocation location, List<SdImageSensor> imageSensors)
        {
            Height = height;
            Id = id;
            ItemId = itemId;
            Location = location;
            ImageSensors = imageSensors;
        }

        public double Height { get; }
        public string Id { get; }
        public string ItemId { get; }
        public SdGeoLocation Location { get; }
        public List<SdImageSensor> ImageSensors { get; }
    }
}
