/*
 * Models ACAP store data: an Acap groups its downloadable builds, Firmware decides whether a
 * device firmware version is allowed, and Product reads a product id and model name from JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore.Private
{
    internal class Acap
    {
        public Acap(int id, string name, IList<AcapDownloadable> downloadables)
        {
            Id            = id;
            Name          = name;
            Downloadables = downloadables;
        }
        public int                    Id            { get; }
        public string                 Name          { get; }
        public IList<AcapDownloadable> Downloadables { get; }
    }
    internal class Firmware
    {
        public Version              MaxVersion       { get; set; } = new Version();
        public Version              MinVersion       { get; set; } = new Version();
        public IList<Version>       ExcludedVersions { get; set; } = new List<Version>();
        public bool IsCompatible(Version deviceVersion)
        {
            
            // An empty Version (0.0) means "no bound" on either end; for example, Min 0.0, Max
            // 10.2 and device 9.0 gives true, and a Min of 0.0 alone never rejects.
            bool withinRange = (deviceVersion <= MaxVersion || MaxVersion.Equals(new Version())) && (deviceVersion >= MinVersion || MinVersion.Equals(new Version()));

            // Exclusions are exact Version matches checked after the range test.
            return withinRange && !ExcludedVersions.Contains(deviceVersion);
        }
    }
    internal class Product
    {
        /// <summary>
        /// JSON field "piaId" fills Id and "name" fills ModelName.
        /// </summary>
        [JsonProperty(PropertyName = "piaId")]
        public int                   Id          { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string                ModelName   { get; set; }
    }
}
