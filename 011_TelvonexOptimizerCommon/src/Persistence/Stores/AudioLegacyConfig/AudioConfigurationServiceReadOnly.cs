/*
 * Reads AudioConfiguration for a given server through MilestoneMIPItemService, using the same
 * fixed Guid as AudioConfigurationService, and offers the same version check.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig
{
    public class AudioConfigurationServiceReadOnly : MilestoneMIPItemService<AudioConfiguration>
    {
        public AudioConfigurationServiceReadOnly(ServerId serverId) : base(new Guid("c0e07de4-430f-420a-9e39-d298b6fc69b9"), serverId) { }

        public bool IsConfigurationVersionCorrect()
        {
            if (Exists)
            {
                var configuration = Load();

                return AudioConfiguration.CurrentVersion == configuration.Version; // required; old file will fail validation (missing new fields)
            }

            // An absent item counts as matching the current version.
            return true;
        }
    }
}
