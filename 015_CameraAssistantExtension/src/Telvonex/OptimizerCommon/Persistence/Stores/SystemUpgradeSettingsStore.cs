/*
 * Stores the shared flag for disabling upgrade notifications under a fixed GUID in the options
 * configuration, with debug logging off.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores
{
    [Localizable(false)]
    public class SystemUpgradeSettingsStore : MilestoneObjectStoreService<SystemUpgradeSettings>
    {
        public SystemUpgradeSettingsStore()
            : base(new Guid("B8EEAE50-84A5-49DA-BE2D-32A82F4B7BBE"), name: nameof(SystemUpgradeSettings))
        {
            // Logging is switched off after the base constructor, so only later reads and writes
            // are silent.
            DebugLogging = false;
        }
    }

    [Serializable]
    public class SystemUpgradeSettings
    {
        [DataMember]
        public bool DisableUpgradeNotifications { get; set; }
    }
}
