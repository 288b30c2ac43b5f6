/*
 * Stores and queries the audio edge zone setup through a persisted item store. Every public method
 * loads a fresh configuration and checks that its version is compatible. It then reads or changes
 * that configuration, and a change saves the whole object back. No state is kept between calls
 * except the last logged version. Cameras are linked to zones by zone id in a map keyed by camera.
 * Each zone resolves its paging source through the platform configuration and the device state
 * service, which gives its availability and an intermediary device IP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;


namespace CameraAssistantExtension.Speaker.Common.AudioEdgeConfig
{
    internal class AudioEdgeConfigurationService : IAudioEdgeConfigurationService
    {
        private readonly MilestoneItemStoreService<AudioEdgeConfiguration> configurationService = new MilestoneItemStoreService<AudioEdgeConfiguration>(new Guid("10492181-BEF0-498C-99C6-D22B1E8BE9BF"), false);

        /// <summary>
        /// This field is static and shared by all instances, so a version is logged when the loaded
        /// version changes, not on every load.
        /// </summary>
        private static Version loggedAudioEdgeConfigurationVersion;


        /// <summary>
        /// Replaces all stored zones with the given list. Camera links in CameraRelations are left
        /// as they were, so the ids of removed zones stay referenced until their cameras are
        /// removed.
        /// </summary>
        public void UpdateZoneList(List<AudioEdgeZone> zones)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            configuration.Zones.Clear();
            configuration.Zones.AddRange(zones);

            SaveAudioEdgeConfiguration(configuration);
        }

        public IList<AudioEdgeZone> GetAllZones()
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            // Returns the list from a fresh load. Changing it persists nothing unless the list is
            // passed back through UpdateZoneList.
            return configuration.Zones;
        }

        public void AddCameraToZone(AudioEdgeZone zone, string cameraId)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();

            List<string> zonesReferences;
            // A camera's first zone creates its entry, and later zones are appended. There is no
            // duplicate check, so adding the same zone twice stores its id twice.
            if (configuration.CameraRelations.TryGetValue(cameraId, out zonesReferences))
            {
                zonesReferences.Add(zone.Id);
            }
            else
            {
                configuration.CameraRelations.Add(cameraId, new List<string>() { zone.Id });
            }

            SaveAudioEdgeConfiguration(configuration);
        }

        public void RemoveCameraFromZone(AudioEdgeZone zone, string cameraId)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            List<string> zonesReferences;

            if (configuration.CameraRelations.TryGetValue(cameraId, out zonesReferences))
            {
                // Removes every occurrence of the zone id. The camera key is dropped once its list
                // is empty, so lookups treat the camera as unlinked. Nothing is saved when the
                // camera had no entry.
                zonesReferences.RemoveAll(z => z.Equals(zone.Id));
                if (!zonesReferences.Any())
                {
                    configuration.CameraRelations.Remove(cameraId);
                }
                SaveAudioEdgeConfiguration(configuration);
            }
        }

        public IEnumerable<string> GetCamerasForZone(AudioEdgeZone zone)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            // This is a deferred query over the loaded map. A camera is yielded when any of its
            // zone ids matches, and the test runs only when the caller enumerates the result.
            return configuration.CameraRelations
                .Where(r => r.Value.Any(v => v.Equals(zone.Id)))
                .Select(r => r.Key);
        }

        public IList<AudioEdgeZone> GetZonesForCamera(string cameraId)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            var list = new List<AudioEdgeZone>();

            if (configuration.CameraRelations.TryGetValue(cameraId, out List<string> zonesReferences) && zonesReferences != null)
            {
                // The result follows the order of the Zones list, not the stored references. A
                // repeated reference still yields its zone once, and ids with no matching zone are
                // skipped. For example, references [B, A, B] against zones [A, B, C] give [A, B].
                list.AddRange(configuration.Zones.Where(z => zonesReferences.Any(r => r == z.Id)));
            }

            return list;
        }

        public bool GetAudioEdgeMode()
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            return configuration.IsAudioEdgeMode;
        }

        public void SetAudioEdgeMode(bool isAudioEdge)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            configuration.IsAudioEdgeMode = isAudioEdge;
            SaveAudioEdgeConfiguration(configuration);
        }

        public bool GetShownUpgradeToAudioEdgePrompt()
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            return configuration.ShownUpgradeToAudioEdgePrompt;
        }

        public void SetShownUpgradeToAudioEdgePrompt(bool shownPrompt)
        {
            AudioEdgeConfiguration configuration = LoadAudioEdgeConfiguration();
            configuration.ShownUpgradeToAudioEdgePrompt = shownPrompt;
            SaveAudioEdgeConfiguration(configuration);
        }

        public void ResetAudioEdgeConfiguration()
        {
            // Writes a fresh default without loading first, so it works even when the stored
            // version would fail the compatibility check. It empties both the zones and the camera
            // links.
            AudioEdgeConfiguration configuration = new AudioEdgeConfiguration { IsAudioEdgeMode = true };
            configurationService.Save(configuration);
        }

        private void SaveAudioEdgeConfiguration(AudioEdgeConfiguration configuration)
        {
            configurationService.Save(configuration);
        }

        private AudioEdgeConfiguration LoadAudioEdgeConfiguration()
        {
            var configuration = configurationService.Load();

            // On the first load the static field is null, so Equals returns false and the version
            // is logged.
            if (!configuration.Version.Equals(loggedAudioEdgeConfigurationVersion))
            {
                loggedAudioEdgeConfigurationVersion = configuration.Version;
                Log.Debug($"Loaded AudioEdgeConfiguration (version {configuration.Version.ToString(2)})");
            }

            // Rejects any version newer than CurrentVersion or with another major number. With
            // CurrentVersion 1.0, a stored 1.2 fails the first test and a stored 0.9 fails the
            // second.
            if (configuration.Version > AudioEdgeConfiguration.CurrentVersion || configuration.Version.Major != AudioEdgeConfiguration.CurrentVersion.Major)
            {
                throw new IncompatibleVersionException($"AudioEdgeConfiguration version {configuration.Version.ToString(2)} not supported by this client ({AudioEdgeConfiguration.CurrentVersion.ToString(2)}");
            }
            return configuration;
        }
    }

    /// <summary>
    /// A zone as stored in the configuration, plus device and IP lists that carry no data member
    /// attribute, so a data contract serializer does not write them.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute]
    public class AudioEdgeZone
    {
        public AudioEdgeZone(string id, string name, bool standalone, System.Guid siteLeaderObjectId)
        {
            // Id must not be null, and siteLeaderObjectId must not be Guid.Empty. The name is
            // stored as given.
            Id = id ?? throw new System.ArgumentNullException(nameof(id));
            if (siteLeaderObjectId == System.Guid.Empty) throw new System.ArgumentException(nameof(SiteLeaderObjectId));
            SiteLeaderObjectId = siteLeaderObjectId;
            Name = name;
            IsStandalone = standalone;
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name { get; private set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsStandalone { get; private set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Id { get; private set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<System.Guid> MediaClipPagingSources { get; private set; } = new List<System.Guid>();

        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<System.Guid> TransmitPagingSources { get; private set; } = new List<System.Guid>();

        public List<CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization.AudioDevice> Devices { get; set; } = new List<CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization.AudioDevice>();
        public List<string> MediaClipPagingSourcesIps { get; private set; } = new List<string>();
        public List<string> TransmitPagingSourcesIps { get; private set; } = new List<string>();

        /// <summary>
        /// SiteLeaderObjectId is the ObjectId used when doing calls to the Audio Edge Api
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid SiteLeaderObjectId { get; private set; }

        public bool HasPagingSource
        {
            get
            {
                // Looks only at the Guid lists; the IP lists used by GetIntermediaryAudioDeviceIp
                // are not checked.
                return this.TransmitPagingSources.Any() || this.MediaClipPagingSources.Any();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the devices in a specific zone are available.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                // A zone is available only when its paging source item is found, that item is not
                // disabled and its status is OK. A missing item gives false. A new device state
                // service is created on every read.
                VideoOS.Platform.Item pagingSource = this.GetPagingSourceItem();
                if (pagingSource != null)
                {
                    Telvonex.OptimizerCommon.Util.DeviceState.DeviceStateService devStateService = new Telvonex.OptimizerCommon.Util.DeviceState.DeviceStateService();
                    var dStates = devStateService.GetStatesForFqids(
                        new List<VideoOS.Platform.FQID> { pagingSource.FQID }.ToList());

                    var dState = dStates.FirstOrDefault(ds => pagingSource.FQID.ObjectId == ds.Fqid.ObjectId);

                    if (!dState.IsDisabled && dState.DeviceStatus.Equals(Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.OK))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the Item that represents a speaker extension that resides in a site leader.
        /// </summary>
        /// <returns>The item representing a speaker extension</returns>
        public VideoOS.Platform.Item GetPagingSourceItem()
        {
            try
            {
                // Transmit sources take precedence over media clip sources. An empty list passes
                // Guid.Empty to GetItem. Any exception is logged and turned into null.
                VideoOS.Platform.Item pagingSource = VideoOS.Platform.Configuration.Instance.GetItem(this.TransmitPagingSources.FirstOrDefault(), VideoOS.Platform.Kind.Speaker);
                if (pagingSource == null) pagingSource = VideoOS.Platform.Configuration.Instance.GetItem(this.MediaClipPagingSources.FirstOrDefault(), VideoOS.Platform.Kind.Speaker);

                return pagingSource;
            }
            catch (Exception ex)
            {
                Log.Error("Error getting item from Configuration Instance.", ex);
                return null;
            }
        }

        public string GetIntermediaryAudioDeviceIp()
        {
            // The guard checks the Guid lists, but the value comes from the IP lists. It returns
            // the first transmit IP unless that is null or empty, otherwise the first media clip
            // IP, which may itself be null. For example, an empty transmit IP list returns the
            // first media clip entry.
            if (this.HasPagingSource == true)
            {
                var transmitSourceId = this.TransmitPagingSourcesIps.FirstOrDefault();
                return string.IsNullOrEmpty(transmitSourceId) ? this.MediaClipPagingSourcesIps.FirstOrDefault() : transmitSourceId;
            }
            else
                return null;
        }
    }

    /// <summary>
    /// Thrown by the configuration loader when the stored version is incompatible. The message
    /// defaults to null.
    /// </summary>
    [System.Serializable()]
    public class IncompatibleVersionException : System.Exception
    {
        public IncompatibleVersionException(string message = null) : base(message) { }
    }
}
