/*
 * Writes single settings on device configuration items through the configuration service bound to
 * the site passed to the constructor. Each write is a round trip: change the value on the caller's
 * item, validate the whole item, save it with SetItem, then check the saved item for the new
 * value. Validation failures throw ConfigApiValidationException with the validation result; a
 * missing property or a value that did not persist throws ConfigApiClientConfigurationException.
 */
using Telvonex.OptimizerCommon.Administration;
using System.ComponentModel;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SiteDesigner.Services.Private
{
    [Localizable(false)]
    internal class DeviceConfigurationService : BaseConfigurationService, IDeviceConfigurationService
    {
        public DeviceConfigurationService(ServerId siteId) : base(siteId)
        {
        }

        /// <summary>
        /// The coverage setters write the given text as is; any range check is left to
        /// ValidateItem.
        /// </summary>
        public void SetCoverageFOV(ConfigurationItem deviceItem, string value) => SetDeviceProperty(deviceItem, DeviceProperties.CoverageFieldOfView, value.ToString());

        public void SetCoverageDepth(ConfigurationItem deviceItem, string value) => SetDeviceProperty(deviceItem, DeviceProperties.CoverageDepth, value.ToString());

        public void SetCoverageDirection(ConfigurationItem deviceItem, string value) => SetDeviceProperty(deviceItem, DeviceProperties.CoverageDirection, value.ToString());

        /// <summary>
        /// A bool is written as its .NET text, so true is stored as "True" and must read back
        /// exactly as "True".
        /// </summary>
        public void SetRecordingEnabled(ConfigurationItem deviceItem, bool value) => SetDeviceProperty(deviceItem, DeviceProperties.RecordingEnabled, value.ToString());
        public void SetEnabledProperty(ConfigurationItem deviceItem, bool newValue)
        {
            // When the item is already in the wanted state, nothing is validated or saved.
            if (deviceItem.EnableProperty.Enabled != newValue)
            {
                // The caller's item object is changed in place, so the caller's reference reports
                // the new Enabled state afterwards, even when validation then fails.
                deviceItem.EnableProperty.Enabled = newValue;
                var validateResult = ConfigurationService.ValidateItem(deviceItem);
                if (validateResult.ValidatedOk)
                {
                    deviceItem = ConfigurationService.SetItem(deviceItem).ResultItem;
                    // Reassigning only changes this method's local reference; a null result or a
                    // state that did not stick counts as failure.
                    if (deviceItem == null || deviceItem.EnableProperty.Enabled != newValue)
                    {
                        throw new ConfigApiClientConfigurationException("Enabled property could not be set");
                    }
                }
                else
                {
                    throw new ConfigApiValidationException(validateResult);
                }
            }
        }

        private void SetDeviceProperty(ConfigurationItem configItem, string propertyKey, string newValue)
        {
            // The property must already exist on the item; otherwise nothing is changed and the
            // call throws.
            if (ConfigApiHelper.TryGetProperty(configItem, propertyKey, out var property))
            {
                property.Value = newValue;
                var validateResult = ConfigurationService.ValidateItem(configItem);
                if (validateResult.ValidatedOk)
                {
                    var resultItem = ConfigurationService.SetItem(configItem).ResultItem;
                    // If the saved item no longer exposes the property, the value is not checked
                    // and the call returns normally.
                    if (ConfigApiHelper.TryGetProperty(resultItem, propertyKey, out property))
                    {
                        if (property.Value != newValue)
                        {
                            throw new ConfigApiClientConfigurationException($"{propertyKey} could not be set");
                        }
                    }
                }
                else
                {
                    throw new ConfigApiValidationException(validateResult);
                }
            }
            else
            {
                throw new ConfigApiClientConfigurationException($"Property with key {propertyKey} could not be found");
            }
        }
    }
}
