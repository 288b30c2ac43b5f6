/*
 * Store service for AudioConfiguration under a fixed Guid, adding a check that the stored version
 * matches AudioConfiguration.CurrentVersion.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig
{
    public class AudioConfigurationService : MilestoneObjectStoreService<AudioConfiguration>, IAudioConfigurationService
    {
        public AudioConfigurationService() : base(new Guid("c0e07de4-430f-420a-9e39-d298b6fc69b9"), false, "AudioConfig") { }

        public bool IsConfigurationVersionCorrect()
        {
            if (Exists)
            {
                var configuration = Load();

                return AudioConfiguration.CurrentVersion == configuration.Version; // required; old file will fail validation (missing new fields)
            }

            // With nothing stored there is nothing stale, so the check passes.
            return true;
        }
    }
}
