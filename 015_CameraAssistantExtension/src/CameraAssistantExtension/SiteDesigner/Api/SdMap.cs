/*
 * Immutable named map from a site design export, holding its Id and the installation points placed
 * on it, each with a location, height and sensors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdMap
    {
        [JsonConstructor]
        public SdMap(string id, string name, List<SdInstallationPoint> installationPoints)
        {
            Id = id;
            Name = name;
            InstallationPoints = installationPoints;
        }

        public string Id { get; }
        public string Name { get; }
        public List<SdInstallationPoint> InstallationPoints { get; }
    }
}
