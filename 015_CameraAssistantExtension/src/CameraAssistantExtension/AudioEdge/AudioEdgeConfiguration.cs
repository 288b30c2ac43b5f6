/*
 * Stores audio zones and camera-to-zone links in one versioned AudioEdgeConfiguration held in an
 * item store under a fixed GUID. Each public service call loads the whole configuration again.
 * Mutating calls change it and save it back whole, so nothing is cached between calls. Every load
 * passes a version gate that rejects data this client cannot read. Zone records are kept in full
 * once, and cameras refer to them only by Zone.Id.
 */
using Telvonex.OptimizerCommon.Persistence;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using VideoOS.Platform;
using Telvonex.LoggerRegistryConfig;

namespace CameraAssistantExtension.AudioEdge
{
    [DataContract]
    internal class AudioEdgeConfiguration
    {
        [DataMember]
        public List<Zone> Zones { get; private set; } = new List<Zone>();

        /// <summary>
        /// Maps a camera id to the Zone.Id values it is linked to. Ids here are not checked against
        /// Zones.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> CameraRelations { get; private set; } =
            new Dictionary<string, List<string>>();

        /// <summary>
        /// New configurations take this as their Version, and LoadAudioEdgeConfiguration measures
        /// stored data against it.
        /// </summary>
        public static Version CurrentVersion { get; } = new Version(1, 0);

        [DataMember]
        public Version Version { get; private set; } = CurrentVersion;
    }

    internal class AudioEdgeConfigurationService : IAudioEdgeConfigurationService
    {
        private readonly MilestoneItemStoreService<AudioEdgeConfiguration> configurationService =
            new MilestoneItemStoreService<AudioEdgeConfiguration>(new Guid("10492181-BEF0-498C-99C6-D22B1E8BE9BF"), false);

        /// <summary>
        /// Shared by all service instances. It holds the last version written to the log, so the
        /// debug line appears only when the loaded version changes. It starts null, so the first
        /// load always logs.
        /// </summary>
        private static Version loggedAudioEdgeConfigurationVersion;

        /// <summary>
        /// Replaces the zone list wholesale. CameraRelations is left as is, so ids of dropped zones
        /// stay there but no longer resolve in GetZonesForCamera.
        /// </summary>
        public void UpdateZoneList(List<Zone> zones)
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            audioEdgeConfiguration.Zones.Clear();
            audioEdgeConfiguration.Zones.AddRange(zones);
            SaveAudioEdgeConfiguration(audioEdgeConfiguration);
        }

        public IList<Zone> GetAllZones()
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            return audioEdgeConfiguration.Zones;
        }

        /// <summary>
        /// Ids are appended without a duplicate check. Linking the same zone twice stores its id
        /// twice.
        /// </summary>
        public void AddCameraToZone(Zone zone, string cameraId)
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            if (audioEdgeConfiguration.CameraRelations.TryGetValue(cameraId, out var zonesReferences))
                zonesReferences.Add(zone.Id);
            else
                audioEdgeConfiguration.CameraRelations.Add(cameraId, new List<string> { zone.Id });
            SaveAudioEdgeConfiguration(audioEdgeConfiguration);
        }

        public void RemoveCameraFromZone(Zone zone, string cameraId)
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            // An unknown camera leaves the store unchanged and saves nothing.
            if (audioEdgeConfiguration.CameraRelations.TryGetValue(cameraId, out var zonesReferences))
            {
                // Removes every copy of the id, including duplicates from AddCameraToZone. An
                // emptied list drops the camera key entirely.
                zonesReferences.RemoveAll(z => z.Equals(zone.Id));
                if (!zonesReferences.Any())
                    audioEdgeConfiguration.CameraRelations.Remove(cameraId);
                SaveAudioEdgeConfiguration(audioEdgeConfiguration);
            }
        }

        public IEnumerable<string> GetCamerasForZone(Zone zone)
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            // A lazy query over the configuration loaded here. It runs only when the caller
            // enumerates it.
            return audioEdgeConfiguration.CameraRelations
                .Where(r => r.Value.Any(v => v.Equals(zone.Id)))
                .Select(r => r.Key);
        }

        public IList<Zone> GetZonesForCamera(string cameraId)
        {
            var audioEdgeConfiguration = LoadAudioEdgeConfiguration();
            var zones = new List<Zone>();
            if (audioEdgeConfiguration.CameraRelations.TryGetValue(cameraId, out var zonesReferences) &&
                zonesReferences != null)
            {
                // The result follows the order of Zones, not the camera's link order. Linked ids
                // with no matching zone are skipped, and an unknown camera yields an empty list.
                zones.AddRange(audioEdgeConfiguration.Zones.Where(z => zonesReferences.Any(r => r == z.Id)));
            }

            return zones;
        }

        private void SaveAudioEdgeConfiguration(AudioEdgeConfiguration configuration)
        {
            configurationService.Save(configuration);
        }

        private AudioEdgeConfiguration LoadAudioEdgeConfiguration()
        {
            var configuration = configurationService.Load();

            // Logging runs before the version check, so an unsupported version is still logged.
            if (!configuration.Version.Equals(loggedAudioEdgeConfigurationVersion))
            {
                loggedAudioEdgeConfigurationVersion = configuration.Version;
                Log.Debug($"Loaded AudioEdgeConfiguration (version {configuration.Version.ToString(2)})");
            }

            // With CurrentVersion 1.0, stored 1.0 passes. Stored 1.1 fails as greater, and 0.9 and
            // 2.0 fail on the major number.
            if (configuration.Version > AudioEdgeConfiguration.CurrentVersion ||
                configuration.Version.Major != AudioEdgeConfiguration.CurrentVersion.Major)
            {
                throw new IncompatibleVersionException(
                    $"AudioEdgeConfiguration version {configuration.Version.ToString(2)} not supported by this client ({AudioEdgeConfiguration.CurrentVersion.ToString(2)})");
            }

            return configuration;
        }
    }

    /// <summary>
    /// Thrown when stored configuration has a version this client does not accept.
    /// </summary>
    [Serializable]
    public class IncompatibleVersionException : Exception
    {
        public IncompatibleVersionException(string message = null)
            : base(message)
        {
        }
    }

    [DataContract]
    public class Zone
    {
        /// <summary>
        /// The id must not be null and siteLeaderObjectId must not be Guid.Empty. The name may be
        /// null. Both paging source lists start empty.
        /// </summary>
        public Zone(string id, string name, bool standalone, Guid siteLeaderObjectId)
        {
            Id = id ?? throw new ArgumentNullException("id");
            if (siteLeaderObjectId == Guid.Empty)
            {
                throw new ArgumentException("SiteLeaderObjectId");
            }
            SiteLeaderObjectId = siteLeaderObjectId;
            Name = name;
            IsStandalone = standalone;
        }

        [DataMember]
        public string Name { get; private set; }
        [DataMember]
        public bool IsStandalone { get; private set; }
        [DataMember]
        public string Id { get; private set; }
        [DataMember]
        public Guid SiteLeaderObjectId { get; private set; }
      
        [DataMember]
        public List<Guid> MediaClipPagingSources { get; private set; } = new List<Guid>();
        [DataMember]
        public List<Guid> TransmitPagingSources { get; private set; } = new List<Guid>();
    }
}
