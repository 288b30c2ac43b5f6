/*
 * Reads and writes the connection settings of hardware items (user name, password, address), finds
 * hardware by id and tells whether a hardware's model belongs to a Telvonex device, all through
 * the configuration service that the base class holds. Every setter goes through
 * SetHardwareProperty. That method changes the caller's item locally and then saves the whole
 * item, so any other unsaved change on that item is saved with it.
 */
using System.ComponentModel;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class HardwareConfigurationService : BaseConfigurationService, IHardwareConfigurationService
    {
        public HardwareConfigurationService(ServerId serverId) : base(serverId)
        {
        }

        public string GetUserName(ConfigurationItem hardware)
        {
            // Reads the item anew from the server by its path, so a user name saved since the
            // caller fetched the item is seen; a missing property gives null.
            return ConfigApiHelper.GetProperty(ConfigurationService.GetItem(hardware.Path), "UserName")?.Value;
        }

        public void SetUserName(ConfigurationItem hardware, string userName)
        {
            SetHardwareProperty(hardware, "UserName", userName);
        }

        public string GetPassword(ConfigurationItem hardware)
        {
            return Utility.GetPassword(hardware, ConfigurationService);
        }

        public void SetPassword(ConfigurationItem hardware, string password)
        {
            SetHardwareProperty(hardware, "Password", password);
        }

        public void SetAddress(ConfigurationItem hardware, string address)
        {
            SetHardwareProperty(hardware, "Address", address);
        }

        /// <summary>
        /// Returns null when no hardware has the id.
        /// </summary>
        public ConfigurationItem GetHardwareById(string hardwareId)
        {
            return ConfigurationService.GetItem("Hardware[" + hardwareId + "]");
        }

        /// <summary>
        /// Decided by the hardware's model name.
        /// </summary>
        public bool IsTelvonexDevice(ConfigurationItem hardware)
        {
            string modelName = ConfigApiHelper.GetProperty(hardware, "Model")?.Value;
            // A missing or empty model name gives false without asking DeviceHelper.
            return !string.IsNullOrEmpty(modelName) && DeviceHelper.IsTelvonexDevice(modelName, out _, out _);
        }

        private void SetHardwareProperty(ConfigurationItem hardware, string key, string value)
        {
            // The value is set on the caller's item without a server check; the server judges it
            // only when the item is saved on the next line.
            hardware.SetPropertyNoServerValidation(key, value);
            ValidateResult result = ConfigurationService.SetItem(hardware);
            if (!result.ValidatedOk)
            {
                // The exception carries the whole validation result, so callers can read the
                // server's reasons.
                throw new ConfigApiValidationException(result);
            }
        }
    }
}
