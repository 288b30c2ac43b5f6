/*
 * Setters on a device configuration item: coverage depth, direction and field of view take
 * strings, while the enabled and recording flags take booleans.
 */
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    internal interface IDeviceConfigurationService
    {
        void SetCoverageDepth(ConfigurationItem deviceItem, string value);
        void SetCoverageDirection(ConfigurationItem deviceItem, string value);
        void SetCoverageFOV(ConfigurationItem deviceItem, string value);
        void SetEnabledProperty(ConfigurationItem deviceItem, bool newValue);
        void SetRecordingEnabled(ConfigurationItem deviceItem, bool value);
    }
}
