using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    /// <summary>
    /// The search agents' options, one record for the whole site (set in the Management Client,
    /// read by the Smart Client). A record of a newer major version than this code knows is not
    /// read.
    /// </summary>
    [Localizable(false)]
    public class MetadataSearchConfigurationService : MilestoneObjectStoreService<MetadataSearchConfiguration>
    {
        public MetadataSearchConfigurationService()
            : base(new Guid("2D4E6A1C-93B7-4F0E-8C5D-7A1B3E9F6C20"), false, "MetadataSearchConfiguration")
        {
            DebugLogging = false;
        }

        public override MetadataSearchConfiguration Load()
        {
            MetadataSearchConfiguration configuration = base.Load();
            if (configuration.Version != null && configuration.Version.Major > MetadataSearchConfiguration.CurrentVersion.Major)
            {
                throw new IncompatibleVersionException($"Metadata search configuration version {configuration.Version} is newer than {MetadataSearchConfiguration.CurrentVersion}");
            }

            return configuration;
        }
    }
}
