/*
 * A partial IHardwareConfigurationService built on one DeviceConfigurationItems instance kept for
 * the service's lifetime. Each call therefore overwrites the items and client keys left by the
 * previous one, and concurrent calls share that state. IsTelvonexDevice fills the items from an
 * FQID, reads Model and Channel, and classifies the model with DeviceHelper. GetDeviceSettings
 * fills the items with the device driver settings. SetAddress and GetHardwareById build a new
 * HardwareConfigurationService for the master site's server on every call.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using VideoOS.ConfigurationAPI;
using VideoOS.ConfigurationApi.ClientService;
using VideoOS.Platform;
using Log = Telvonex.LoggerRegistryConfig.Log;
using MIPException = VideoOS.Platform.MIPException;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Only IsTelvonexDevice with an FQID is implemented; the other interface members throw.
    /// </summary>
    [Localizable(false)]
    public class HardwareConfigurationServiceEx : IHardwareConfigurationService
    {
        private readonly DeviceConfigurationItems deviceConfigurationItems;

        public HardwareConfigurationServiceEx()
        {
            deviceConfigurationItems = new DeviceConfigurationItems();
        }

        public string GetUserName(ConfigurationItem hardware)
        {
            throw new NotImplementedException();
        }

        public void SetUserName(ConfigurationItem hardware, string userName)
        {
            throw new NotImplementedException();
        }

        public string GetPassword(ConfigurationItem hardware)
        {
            throw new NotImplementedException();
        }

        public void SetPassword(ConfigurationItem hardware, string password)
        {
            throw new NotImplementedException();
        }

        public bool IsRelated(string cameraDeviceId, string relatedPath)
        {
            throw new NotImplementedException();
        }

        public void SetRelatedDevice(string cameraDeviceId, string relatedPath)
        {
            throw new NotImplementedException();
        }

        public bool IsTelvonexDevice(FQID deviceFqid)
        {
            string modelName;
            int channel;
            bool isInterconnected;

            // The model, channel and interconnected outputs are thrown away, so only the yes-or-no
            // result is returned.
            return IsTelvonexDevice(deviceFqid, out modelName, out channel, out isInterconnected);
        }

        /// <summary>
        /// Checks if a device is an Telvonex device.
        /// MIP SDK usage: Configuration Service
        /// </summary>
        /// <param name="device">Fully qualified Id of the device to check if Telvonex device.</param>
        /// <param name="modelName">Model name</param>
        /// <param name="channel">Channel</param>
        /// <param name="isInterconnected">Is true if the device is interconnected</param>
        /// <returns>True if telvonex device, may throw exception</returns>
        public bool IsTelvonexDevice(FQID device, out string modelName, out int channel, out bool isInterconnected)
        {
            try
            {
                // Stays 0 when the device has no Channel property or its value is not numeric.
                channel = 0;
                // For an interconnected device, the hardware and device items come from the other
                // server, so Model describes that server's hardware.
                deviceConfigurationItems.PopulateConfigurationItems(device);

                modelName = deviceConfigurationItems.HardwareConfigurationItem?.Properties
                    ?.FirstOrDefault(p => p.Key == "Model")?.Value;

                // For a Hardware FQID the populate step does not set DeviceConfigurationItem, so
                // this reads the item an earlier call left, or throws on null.
                if (int.TryParse(
                    deviceConfigurationItems.DeviceConfigurationItem.Properties
                        .FirstOrDefault(p => p.Key == "Channel")?.Value, out var channelValue))
                {
                    channel = channelValue;
                }

                // True only when the model is non-empty and the regex matches. The deviceType and
                // inner isInterconnected results are discarded, and the out parameter is set in
                // finally instead.
                return !string.IsNullOrEmpty(modelName) &&
                       DeviceHelper.IsTelvonexDevice(modelName, out var deviceType, out var isInterConnected);
            }
            catch (Exception e)
            {
                // Only the log message depends on the exception type: every exception is rethrown.
                // The "guid" ServerExceptionFault check must come before the general
                // ServerExceptionFault one, or it would never be reached. Types not listed are
                // rethrown without being logged.
                if (e is InvalidOperationException)
                {
                    Log.Error("Error checking if Telvonex device", e);
                }
                else
                {
                    if (e is FaultException<ServerExceptionFault> &&
                        e.Message.ToLower().Contains("guid"))
                    {
                        Log.Info("Check Telvonex Device failed due to bug when using devicepack 10.3 ");
                    }
                    else if (e is FaultException<UnauthorizedAccessFault>)
                    {
                        Log.Error("Insufficient permissions trying to determine if Telvonex device.", e);
                    }
                    else if (e is FaultException<ServerExceptionFault>)
                    {
                        Log.Error("Server exception when trying to determine if Telvonex device.", e);
                    }
                    else if (e is CommunicationException)
                    {
                        Log.Error("Communication error checking if Telvonex device", e);
                    }
                    else if (e is TimeoutException)
                    {
                        Log.Error("Timeout checking if Telvonex device", e);
                    }
                    else if (e is MIPException)
                    {
                        Log.Error("Communication error checking if Telvonex device", e);
                    }
                }

                throw;
            }
            finally
            {
                // Runs whether the call returns or throws. If populate failed before setting
                // IsInterconnected, this reports the value from an earlier call.
                isInterconnected = deviceConfigurationItems.IsInterconnected;
            }
        }

        public bool IsTelvonexDevice(ConfigurationItem hardware)
        {
            throw new NotImplementedException();
        }

        public void SetAddress(ConfigurationItem hardware, string address)
        {
            // Each call creates a new service bound to the master site's server.
            new HardwareConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId).SetAddress(hardware, address);
        }

        public ConfigurationItem GetHardwareById(string hardwareId)
        {
            return new HardwareConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId).GetHardwareById(hardwareId);
        }

        /// <summary>
        /// The driver settings of the device (the first settings group when the server groups
        /// them).
        /// </summary>
        public Property[] GetDeviceSettings(FQID device)
        {
            // Asks only for the device driver settings. For an interconnected device they come
            // from the other server.
            deviceConfigurationItems.PopulateConfigurationItems(device, false, true);
            ConfigurationItem settings = deviceConfigurationItems.DeviceSettingsConfigurationItem;
            return settings?.Children?.FirstOrDefault()?.Properties ?? settings?.Properties;
        }

        public void DisableMotionDetection(string cameraDeviceId)
        {
            throw new NotImplementedException();
        }
    }
}
