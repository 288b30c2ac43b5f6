/*
 * Reads and changes the AudioPro configuration held in a MilestoneItemStoreService under a fixed
 * Guid. Every public member loads the whole configuration afresh through
 * LoadAudioProConfiguration, which logs version changes and rejects incompatible versions. Every
 * change writes the whole object back through SaveAudioProConfiguration; nothing is cached between
 * calls, so each change is a load, an edit and a full save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig
{
    public class AudioProConfigurationService : IAudioProConfigurationService
    {
        private readonly MilestoneItemStoreService<AudioProConfiguration> configurationService =
            new MilestoneItemStoreService<AudioProConfiguration>(new Guid("C8C69F66-C2D9-45E0-B4AC-1F144B179668"), false);
        /// <summary>
        /// Static, so shared by all instances: it remembers the last version logged so repeated
        /// loads do not log again.
        /// </summary>
        private static Version loggedAudioProConfigurationVersion;

        public bool Exists => configurationService.Exists;

        /// <summary>
        /// Returns the list of a freshly loaded object; editing it changes nothing stored, so use
        /// AddOrUpdateSite and RemoveSite instead.
        /// </summary>
        public IList<AudioProSite> Sites => LoadAudioProConfiguration().Sites;

        public IList<AudioProZone> Zones
        {
            get
            {
                return LoadAudioProConfiguration().Zones;
            }
            set
            {
                // Each list setter replaces the whole stored list with value and saves; a null
                // value throws in AddRange before anything is saved.
                AudioProConfiguration configuration = LoadAudioProConfiguration();
                configuration.Zones.Clear();
                configuration.Zones.AddRange(value);
                SaveAudioProConfiguration(configuration);
            }
        }

        public IList<AudioProAudioFile> AudioFiles
        {
            get
            {
                return LoadAudioProConfiguration().AudioFiles;
            }
            set
            {
                AudioProConfiguration configuration = LoadAudioProConfiguration();
                configuration.AudioFiles.Clear();
                configuration.AudioFiles.AddRange(value);
                SaveAudioProConfiguration(configuration);
            }
        }

        public IList<AudioProVisualProfile> VisualProfiles
        {
            get
            {
                return LoadAudioProConfiguration().VisualProfiles;
            }
            set
            {
                var configuration = LoadAudioProConfiguration();
                configuration.VisualProfiles.Clear();
                configuration.VisualProfiles.AddRange(value);
                SaveAudioProConfiguration(configuration);
            }
        }

        public void AddOrUpdateSite(AudioProSite newSite)
        {
            AudioProConfiguration configuration = LoadAudioProConfiguration();

            // Sites match by Id only; with no match the new site is appended, otherwise it
            // replaces the matched entry at the same position, so the order of Sites is kept.
            AudioProSite siteExists = configuration.Sites.FirstOrDefault(s => s.Id == newSite.Id);
            int index = configuration.Sites.IndexOf(siteExists);

            if (index == -1)
            {
                configuration.Sites.Add(newSite);
            }
            else
            {
                configuration.Sites[index] = newSite;
            }

            SaveAudioProConfiguration(configuration);
        }

        public void RemoveSite(AudioProSite siteToRemove)
        {
            var configuration = LoadAudioProConfiguration();

            var site = configuration.Sites.FirstOrDefault(s => s.Id == siteToRemove.Id);

            // Saves only when a site with that Id was found; an unknown Id changes nothing.
            if (site != null)
            {
                configuration.Sites.Remove(site);
                SaveAudioProConfiguration(configuration);
            }
        }

        public void AddCameraToZone(AudioProZone zone, string cameraId)
        {
            var configuration = LoadAudioProConfiguration();

            // CameraRelations maps a camera id to the ids of its zones, e.g. "cam1" -> ["zoneA",
            // "zoneB"].
            if (configuration.CameraRelations.TryGetValue(cameraId, out List<string> zonesId))
            {
                if (!zonesId.Any(z => z.Equals(zone.Id)))
                {
                    zonesId.Add(zone.Id);
                }
                else
                {
                    // Zone already linked: return without saving, so adding twice stores one
                    // entry.
                    return;
                }
            }
            else
            {
                configuration.CameraRelations.Add(cameraId, new List<string> { zone.Id });
            }

            SaveAudioProConfiguration(configuration);
        }

        public void RemoveCameraFromZone(AudioProZone zone, string cameraId)
        {
            var configuration = LoadAudioProConfiguration();

            if (configuration.CameraRelations.TryGetValue(cameraId, out List<string> zonesId))
            {
                // All copies of the zone id go; a camera left with no zones loses its key, so no
                // empty lists are stored.
                zonesId.RemoveAll(z => z.Equals(zone.Id));

                if (!zonesId.Any())
                {
                    configuration.CameraRelations.Remove(cameraId);
                }

                // Unknown camera ids skip the save.
                SaveAudioProConfiguration(configuration);
            }
        }

        public IList<string> GetCameraIdsForZone(AudioProZone zone)
        {
            // Reverse lookup: scans every camera entry, since the map is keyed by camera, not by
            // zone.
            return LoadAudioProConfiguration().CameraRelations.Where(r => r.Value.Any(v => v.Equals(zone.Id))).Select(r => r.Key).ToList();
        }

        public IList<AudioProZone> GetZonesForCamera(string cameraId)
        {
            var configuration = LoadAudioProConfiguration();
            var zones = new List<AudioProZone>();

            if (configuration.CameraRelations.TryGetValue(cameraId, out List<string> zonesReferences))
            {
                if (zonesReferences != null)
                {
                    // Zone ids without a matching zone in Zones are dropped, and results follow
                    // the order of Zones, not of the stored id list.
                    zones.AddRange(configuration.Zones.Where(z => { return zonesReferences.Any(r => r == z.Id); }));
                }
            }

            return zones;
        }

        public void ResetAudioProConfiguration()
        {
            // Overwrites the store with a fresh default object at CurrentVersion, without loading
            // or checking the old one.
            configurationService.Save(new AudioProConfiguration());
        }

        private void SaveAudioProConfiguration(AudioProConfiguration configuration)
        {
            configurationService.Save(configuration);
        }

        // Heavily used by background update thread in SpeakerConfiguration,
        // so need to avoid spamming the logs when configuration changes.
        [Localizable(false)]
        private AudioProConfiguration LoadAudioProConfiguration()
        {
            var configuration = configurationService.Load();

            // Version.Equals against null is false, so the first load in a process always logs.
            if (!configuration.Version.Equals(loggedAudioProConfigurationVersion))
            {
                loggedAudioProConfigurationVersion = configuration.Version;
                LoggerRegistryConfig.Log.Debug("Loaded AudioProConfiguration (version " + configuration.Version.ToString(2) + ")");
            }

            // With CurrentVersion 1.0: stored 1.0 passes, 1.1 fails as newer and 0.9 fails because
            // its major differs.
            if (configuration.Version > AudioProConfiguration.CurrentVersion ||
                configuration.Version.Major != AudioProConfiguration.CurrentVersion.Major // breaking
               )
            {
                throw new IncompatibleVersionException(
                    $"AudioProConfiguration version {configuration.Version.ToString(2)} not supported by this client ({AudioProConfiguration.CurrentVersion.ToString(2)}). Try to upgrade MineNo on this machine.");
            }

            return configuration;
        }
    }
}
