/*
 * Manages the Audio Edge configuration: a list of zones, a mapping from camera ids to lists of
 * zone ids, and two flags. The configuration is held in a single Milestone configuration item
 * through a MilestoneItemStoreService with a fixed item id. Every public call loads the whole
 * configuration afresh, and each call that changes something saves it straight back. No in-memory
 * copy is kept between calls. Each load is checked against AudioEdgeConfiguration.CurrentVersion,
 * and an incompatible stored version throws before any data is used. The file also declares
 * AudioEdgeZone and an exception type.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig
{
    /// <summary>
    /// Utility class for management of <see cref="AudioEdgeConfiguration"/>.
    /// </summary>
    public class AudioEdgeConfigurationService : IAudioEdgeConfigurationService
    {
        /// <summary>
        /// This static field is shared by all instances: a load is logged only when its version
        /// differs from the last one logged, so the first load always logs because the field starts
        /// as null.
        /// </summary>
        private static Version loggedAudioEdgeConfigurationVersion = null;

        /// <summary>
        /// Updates the list of <see cref="AudioEdgeZone"/>s.
        /// </summary>
        /// <param name="zones">Initiating list of <see cref="AudioEdgeZone"/>s.</param>
        public void UpdateZoneList(List<AudioEdgeZone> zones)
        {
            var configuration = LoadAudioEdgeConfiguration();
            // The zone list is replaced as a whole, and CameraRelations is left untouched; a null
            // argument makes AddRange throw before anything is saved.
            configuration.Zones.Clear();
            configuration.Zones.AddRange(zones);
            SaveAudioEdgeConfiguration(configuration);
        }

        /// <summary>
        /// Gets all <see cref="AudioEdgeZone"/>s.
        /// </summary>
        /// <returns>IList with all <see cref="AudioEdgeZone"/></returns>
        public IList<AudioEdgeZone> GetAllZones()
        {
            var configuration = LoadAudioEdgeConfiguration();
            return configuration.Zones;
        }

        /// <summary>
        /// Adds Milestone camera to <see cref="AudioEdgeZone"/>.
        /// </summary>
        /// <param name="zone"><see cref="AudioEdgeZone"/> to add to.</param>
        /// <param name="cameraId"></param>
        public void AddCameraToZone(AudioEdgeZone zone, string cameraId)
        {
            var configuration = LoadAudioEdgeConfiguration();
            // Adding the same camera to the same zone twice stores the zone id twice;
            // RemoveCameraFromZone later removes every copy.
            if (configuration.CameraRelations.TryGetValue(cameraId, out var relatedZones))
            {
                relatedZones.Add(zone.Id);
            }
            else
            {
                configuration.CameraRelations.Add(cameraId, new List<string>
                {
                    zone.Id
                });
            }

            SaveAudioEdgeConfiguration(configuration);
        }

        /// <summary>
        /// Removed Milestone camera from <see cref="AudioEdgeZone"/>.
        /// </summary>
        /// <param name="zone"><see cref="AudioEdgeZone"/> associated with camera.</param>
        /// <param name="cameraId"></param>
        public void RemoveCameraFromZone(AudioEdgeZone zone, string cameraId)
        {
            var configuration = LoadAudioEdgeConfiguration();
            if (configuration.CameraRelations.TryGetValue(cameraId, out var relatedZones))
            {
                relatedZones.RemoveAll(z => z.Equals(zone.Id));
                // A camera whose last zone is removed loses its key, so CameraRelations never
                // keeps an empty list from this path; an unknown camera causes no save at all.
                if (!relatedZones.Any())
                    configuration.CameraRelations.Remove(cameraId);

                SaveAudioEdgeConfiguration(configuration);
            }
        }

        /// <summary>
        /// Gets IDs of all cameras associated with given <see cref="AudioEdgeZone"/>.
        /// </summary>
        /// <param name="zone"></param>
        /// <returns></returns>
        public IEnumerable<string> GetCamerasForZone(AudioEdgeZone zone)
        {
            var configuration = LoadAudioEdgeConfiguration();
            // The query runs lazily over the configuration loaded in this call; enumerating it
            // later reads that same object and makes no new load.
            return configuration.CameraRelations.Where(r => r.Value.Any(v => v.Equals(zone.Id))).Select(r => r.Key);
        }

        /// <summary>
        /// Get Audio Edge Zone that camera with given cameraId is associated with.
        /// </summary>
        /// <param name="cameraId"></param>
        /// <returns></returns>
        public IList<AudioEdgeZone> GetZonesForCamera(string cameraId)
        {
            List<string> zonesReferences;
            var configuration = LoadAudioEdgeConfiguration();
            var zones = new List<AudioEdgeZone>();
            if (configuration.CameraRelations.TryGetValue(cameraId, out zonesReferences))
            {
                if (zonesReferences != null)
                    zones.AddRange(configuration.Zones.Where(z => zonesReferences.Any(r => r == z.Id)));
            }               

            return zones;
        }

        /// <summary>
        /// Exists runs a full read through the item store, so connection or permission failures
        /// throw instead of returning false.
        /// </summary>
        public bool Exists => configurationService.Exists;

        public bool GetLegacyAudioEdgeMode() => GetAudioEdgeMode();

        public bool GetAudioEdgeMode()
        {
            var configuration = LoadAudioEdgeConfiguration(); 
            return configuration.IsAudioEdgeMode;
        }

        public void SetAudioEdgeMode(bool isAudioEdge)
        {
            var configuration = LoadAudioEdgeConfiguration();
            configuration.IsAudioEdgeMode = isAudioEdge;
            SaveAudioEdgeConfiguration(configuration);
        }

        public bool GetShownUpgradeToAudioEdgePrompt()
        {
            var configuration = LoadAudioEdgeConfiguration();
            return configuration.ShownUpgradeToAudioEdgePrompt;
        }

        public void SetShownUpgradeToAudioEdgePrompt(bool shownPrompt)
        {
            var configuration = LoadAudioEdgeConfiguration();
            configuration.ShownUpgradeToAudioEdgePrompt = shownPrompt;
            SaveAudioEdgeConfiguration(configuration);
        }

        public void ResetAudioEdgeConfiguration()
        {
            // Reset writes a new configuration directly, with empty zones and relations,
            // CurrentVersion, Audio Edge mode on and the prompt flag off. It skips
            // LoadAudioEdgeConfiguration, so it works even when the stored version is
            // incompatible.
            configurationService.Save(new AudioEdgeConfiguration {IsAudioEdgeMode = true});
        }

        private void SaveAudioEdgeConfiguration(AudioEdgeConfiguration configuration)
        {
            configurationService.Save(configuration);
        }

        [Localizable(false)]
        private AudioEdgeConfiguration LoadAudioEdgeConfiguration()
        {
            var configuration = configurationService.Load();

            // Version.Equals(null) is false, so the first load in the process always logs.
            if (!configuration.Version.Equals(loggedAudioEdgeConfigurationVersion))
            {
                loggedAudioEdgeConfigurationVersion = configuration.Version;
                Log.Debug($"Loaded AudioEdgeConfiguration (version {configuration.Version.ToString(2)})");
            }

            // With CurrentVersion 1.0: a stored 1.0 passes; 1.1 is greater and throws; 0.9 and 2.0
            // have a different major and throw.
            if (configuration.Version > AudioEdgeConfiguration.CurrentVersion ||
                configuration.Version.Major != AudioEdgeConfiguration.CurrentVersion.Major)
            {
                throw new IncompatibleVersionException(
                    $"AudioEdgeConfiguration version {configuration.Version.ToString(2)} not supported by this " +
                    $"client ({AudioEdgeConfiguration.CurrentVersion.ToString(2)})");
            }

            return configuration;
        }
        /// <summary>
        /// The item id is fixed, so every instance of this service reads and writes the same item,
        /// with no resolver and no refresh on load.
        /// </summary>
        private readonly MilestoneItemStoreService<AudioEdgeConfiguration> configurationService =
            new MilestoneItemStoreService<AudioEdgeConfiguration>(
                new Guid("10492181-BEF0-498C-99C6-D22B1E8BE9BF"));
    }

    /// <summary>
    /// <see cref="AudioEdgeZone"/> object, along with its <see cref="Name"/>, has info about
    /// <see cref="MediaClipPagingSources"/> or <see cref="TransmitPagingSources"/> that are contained in zone
    /// and a <see cref="SiteLeaderObjectId"/> entrance point of Media Client, Mobile Client and XProtect to this zone.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.Speaker.Common.AudioEdgeConfig")]
    public class AudioEdgeZone                                 // Ensure binary serialization compatibility if changed
    {
        /// <summary>
        /// The constructor rejects a null id and an empty site leader id, but
        /// DataContractSerializer does not run constructors, so these checks apply only to zones
        /// created in code.
        /// </summary>
        public AudioEdgeZone(string id, string name, bool standalone, Guid siteLeaderObjectId, bool isSelfPaging = false)
        {
            IsSelfPaging = isSelfPaging;
            Id = id ?? throw new ArgumentNullException(nameof(id));
            if (siteLeaderObjectId == Guid.Empty)
                throw new ArgumentException(nameof(SiteLeaderObjectId));
            SiteLeaderObjectId = siteLeaderObjectId;
            Name = name;
            IsStandalone = standalone;
        }

        [DataMember] public string Name { get; private set; }

        [DataMember] public bool IsStandalone { get; private set; }

        /// <summary>
        /// A standalone speaker that pages itself; read from the audio site, not stored.
        /// </summary>
        [IgnoreDataMember] public bool IsSelfPaging { get; private set; }

        [DataMember] public string Id { get; private set; }
        [DataMember] public Guid SiteLeaderObjectId { get; private set; }
        /// <summary>
        /// Members marked IgnoreDataMember are not stored; because deserialization skips
        /// constructors and initializers, these lists are null and IsSelfPaging is false on a zone
        /// read back from storage.
        /// </summary>
        [IgnoreDataMember] public List<Guid> DevicesObjectIds { get; set; } = new List<Guid>();
        [DataMember] public List<Guid> MediaClipPagingSources { get; private set; } = new List<Guid>();

        [DataMember] public List<Guid> TransmitPagingSources { get; private set; } = new List<Guid>();

        [IgnoreDataMember] public List<string> MediaClipPagingSourcesIps { get; private set; } = new List<string>();
        [IgnoreDataMember] public List<string> TransmitPagingSourcesIps { get; private set; } = new List<string>();

        /// <summary>
        /// ToString returns Name, so the zone shows its name wherever it is turned into a string.
        /// </summary>
        public override string ToString() => Name;
    }
}
namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Standard exception with the usual constructors, including the protected serialization
    /// constructor that [Serializable] exceptions use.
    /// </summary>
    [Serializable]
    public class ConfigApiClientConfigurationException : Exception
    {
        public ConfigApiClientConfigurationException()
        {
        }

        public ConfigApiClientConfigurationException(string message) : base(message)
        {
        }

        public ConfigApiClientConfigurationException(string message, Exception innerException) : base(message,
            innerException)
        {
        }

        protected ConfigApiClientConfigurationException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
