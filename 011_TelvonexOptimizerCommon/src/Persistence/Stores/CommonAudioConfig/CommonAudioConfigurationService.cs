/*
 * Reads and writes shared audio settings in a MilestoneItemStoreService under a fixed Guid. Each
 * getter loads the whole configuration through Load, and each setter loads, changes one field and
 * saves the whole object. Load takes the mode from the legacy audio edge setting while nothing is
 * stored yet, logs version changes once and rejects incompatible versions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig
{
    public class CommonAudioConfigurationService : ICommonAudioConfigurationService
    {
        private readonly MilestoneItemStoreService<CommonAudioConfiguration> configurationService =
            new MilestoneItemStoreService<CommonAudioConfiguration>(new Guid("C135F5BB-53F8-42C5-9181-EA98246F0543"), false);
        /// <summary>
        /// Static, so one logged version is shared by all instances.
        /// </summary>
        private static Version loggedCommonAudioConfigurationVersion;

        public AudioManagementMode AudioManagementMode
        {
            get
            {
                return Load().AudioManagementMode;
            }
            set
            {
                var configuration = Load();
                configuration.AudioManagementMode = value;
                configurationService.Save(configuration);
            }
        }

        public bool ShownAudioManagementModePrompt
        {
            get
            {
                return Load().ShownAudioManagementModePrompt;
            }
            set
            {
                var configuration = Load();
                configuration.ShownAudioManagementModePrompt = value;
                configurationService.Save(configuration);
            }
        }

        public string LastSelectedAudioTargetId
        {
            get
            {
                return Load().LastSelectedAudioTargetId;
            }
            set
            {
                var configuration = Load();
                configuration.LastSelectedAudioTargetId = value;
                configurationService.Save(configuration);
            }
        }

        public string GetLastAudioClipForAudioTarget(string audioTargetId)
        {
            var configuration = Load();

            // A null dictionary or a missing key both give null.
            if (configuration.LastSelectedAudioClipsForAudioTargets?.TryGetValue(audioTargetId, out var audioClipId) ?? false)
            {
                return audioClipId;
            }

            return null;
        }

        public void SetLastAudioClipForAudioTarget(string audioTargetId, string audioClipId)
        {
            var configuration = Load();
            // Falls back to a new dictionary, which is attached to the configuration before any
            // save.
            var dict = configuration.LastSelectedAudioClipsForAudioTargets ?? new Dictionary<string, string>();

            if(dict.TryGetValue(audioTargetId, out var currentAudioClipId))
            {
                // Saves only when the clip differs or the target is new, so repeating the same
                // choice writes nothing.
                if(audioClipId != currentAudioClipId)
                {
                    dict[audioTargetId] = audioClipId;

                    configuration.LastSelectedAudioClipsForAudioTargets = dict;
                    configurationService.Save(configuration);
                }
            }
            else
            {
                dict.Add(audioTargetId, audioClipId);

                configuration.LastSelectedAudioClipsForAudioTargets = dict;
                configurationService.Save(configuration);
            }
        }

        public void Reset()
        {
            // Writes a fresh default object with the mode set to Edge, without reading the old
            // item or the legacy setting.
            configurationService.Save(new CommonAudioConfiguration
            {
                AudioManagementMode = AudioManagementMode.Edge
            });
        }

        // Heavily used by background update thread in SpeakerConfiguration,
        // so need to avoid spamming the logs when configuration changes.
        [Localizable(false)]
        private CommonAudioConfiguration Load()
        {
            // The item is loaded before Exists is checked; the loaded object is used either way.
            var configuration = configurationService.Load();

            // Until an item has been saved, the mode comes from the legacy setting on every load;
            // the first save of any property persists that derived mode.
            if(!configurationService.Exists)
            {
                configuration.AudioManagementMode = GetLegacyMode();
            }

            if (!configuration.Version.Equals(loggedCommonAudioConfigurationVersion))
            {
                loggedCommonAudioConfigurationVersion = configuration.Version;
                LoggerRegistryConfig.Log.Debug("Loaded CommonAudioConfiguration (version " + configuration.Version.ToString(2) + ")");
            }

            // With CurrentVersion 1.0, stored 1.0 loads while 1.1 (newer) and 0.9 (other major)
            // throw IncompatibleVersionException.
            if (configuration.Version > CommonAudioConfiguration.CurrentVersion ||
                configuration.Version.Major != CommonAudioConfiguration.CurrentVersion.Major // breaking
               )
            {
                throw new IncompatibleVersionException(
                    $"CommonAudioConfiguration version {configuration.Version.ToString(2)} not supported by this client ({CommonAudioConfiguration.CurrentVersion.ToString(2)}). Try to upgrade MineNo on this machine.");
            }

            return configuration;
        }
        private AudioManagementMode GetLegacyMode()
        {
            try
            {
                // A true legacy flag maps to Edge and false to Legacy; any failure is logged and
                // falls back to Edge, so Load never fails here.
                return new AudioEdgeConfig.AudioEdgeConfigurationService().GetLegacyAudioEdgeMode() ? AudioManagementMode.Edge : AudioManagementMode.Legacy;
            }
            catch (Exception ex)
            {
                LoggerRegistryConfig.Log.Error("Failed to load audio management mode from legacy configuration", ex);
                return AudioManagementMode.Edge;
            }
        }
    }
}
