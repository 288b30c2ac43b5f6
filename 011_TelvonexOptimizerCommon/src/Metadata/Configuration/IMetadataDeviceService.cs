/*
 * Reads and switches analytics and event data support on metadata configuration items under a
 * hardware item. It uses the platform ConfigurationAPI item model.
 */
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Metadata.Configuration
{
    public interface IMetadataDeviceService
    {
        List<ConfigurationItem> GetMetadataConfigurationItems(ConfigurationItem hardwareItem);
        bool IsAnalyticsDataEnabled(ConfigurationItem metadata);
        bool IsEventsDataEnabled(ConfigurationItem metadata);
        void ConfigureAnalyticsSupport(ConfigurationItem metadata, bool enable);
        void ConfigureEventSupport(ConfigurationItem metadata, bool enable);
    }
}
