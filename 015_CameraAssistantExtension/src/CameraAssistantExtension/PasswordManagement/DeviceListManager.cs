/*
 * Builds the list of devices offered for password reset and then resets one shared account on each
 * selected device. The constructor gets device states and drops hardware that fails the hardware
 * service's vendor check. It looks up a driver per device and marks an item supported and
 * preselected when the device is enabled, has OK status, has a unique host and has a driver.
 * ResetPasswordsAsync walks the selected, unfinished items in name order. For each one it
 * generates a password, adds or updates the account on the device, then stores the same
 * credentials in the server's hardware record, raising OnNewProgress as items change state. Items
 * already Done are skipped on later runs.
 */
using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.OptimizerCommon.Network;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Common;
using VideoOS.Platform;

namespace CameraAssistantExtension.PasswordManagement
{
    [Localizable(false)]
    class DeviceListManager
    {
        private static string accountName;

        public static string AccountName
        {
            get
            {
                // Resolved once from the environment's company-folder option and cached in the
                // static field. One specific value gives "siveillance"; any other or missing value
                // gives "xprotect".
                if (string.IsNullOrEmpty(accountName))
                {
                    string companyFolderValue = EnvironmentManager.Instance.EnvironmentOptions.FirstOrDefault(o => o.Key == "CompanyNameFolder").Value;
                    accountName = companyFolderValue == "Siemens" ? "siveillance" : "xprotect";
                }

                return accountName;
            }
        }

        /// <summary>
        /// Filled in the constructor and then replaced by a name-sorted copy; ResetPasswordsAsync
        /// iterates it in that order.
        /// </summary>
        public IList<ProgressDataItem> ProgressDataList { get; }

        /// <summary>
        /// Created lazily on the first driver lookup and reused for every later device.
        /// </summary>
        private Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient client;
        private IAccountService accountService;
        public event EventHandler OnNewProgress;

        public DeviceListManager(IList<Device> devices)
        {
            this.accountService = new AccountService(AccountName);

            // Get device states
            List<DeviceState> deviceStates = DeviceStateService.Instance.GetStates(devices);

            // Get the hosts where devices
            IEnumerable<string> duplicateHosts =
                deviceStates.GroupBy(d => d.Device.Host)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key);

            // Fill lists with information
            ProgressDataList = new List<ProgressDataItem>();

            // Non-Telvonex hardware is left out of the list entirely, not shown as unsupported.
            foreach (DeviceState deviceState in deviceStates)
            {
                // Account Management only supports Telvonex devices
                Telvonex.OptimizerCommon.Administration.HardwareConfigurationService hardwareService =
                    new Telvonex.OptimizerCommon.Administration.HardwareConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);

                // UserData is cast to the hardware ConfigurationItem; both the vendor check and
                // the driver lookup read it.
                ConfigurationItem deviceItem = (ConfigurationItem)deviceState.Device.UserData;
                if (!hardwareService.IsTelvonexDevice(deviceItem))
                {
                    continue;
                }

                IDeviceDriver driver = GetDriverFromDevice(deviceState.Device);

                bool isDriverAvailable = driver != null;
                // Devices sharing a host are unsupported. For example, two entries at the same
                // address both get the duplicate message and start unselected.
                bool isDuplicate = duplicateHosts.Any(h => h == deviceState.Device.Host);
                bool isDeviceStatusOk = deviceState.DeviceStatus == Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.OK;
                bool isSupported = !deviceState.IsDisabled && isDeviceStatusOk && !isDuplicate && isDriverAvailable;
                string deviceInfoMessage = GetDeviceInfoMessage(deviceState, isDuplicate, isDriverAvailable);

                // isSupported is passed as both IsSupported and the initial IsSelected, so only
                // supported devices start selected.
                ProgressDataItem progressDataItem = new ProgressDataItem(deviceState.Device, deviceInfoMessage, isSupported, isSupported, driver);
                ProgressDataList.Add(progressDataItem);
            }

            // Sorting after filtering sets both the display order and the order in which devices
            // are reset. It replaces the list instance, so binding must happen after construction.
            ProgressDataList = ProgressDataList.OrderBy(p => p.Name).ToList();
        }

        public async Task ResetPasswordsAsync(CancellationToken ct)
        {
            // Reset failstates
            foreach (ProgressDataItem item in ProgressDataList.Where(p => p.ProgressStatus != ProgressStatus.Done))
            {
                // Every item that is not Done is reset, including unselected ones, so errors from
                // an earlier run are cleared before the new run.
                item.ProgressStatus = ProgressStatus.Uninitialized;
                item.Error = ErrorType.NoError;
            }

            // This event lets the view show the cleared state before any device is contacted.
            OnNewProgress?.Invoke(this, EventArgs.Empty);

            // Run
            foreach (ProgressDataItem item in ProgressDataList.Where(p => p.IsSelected && p.ProgressStatus != ProgressStatus.Done))
            {
                // Cancellation is checked only between devices; a device already started finishes
                // its steps.
                if (ct.IsCancellationRequested)
                {
                    break;
                }

                // Generate new password for each device
                string newPassword = accountService.GeneratePassword();

                item.ProgressStatus = ProgressStatus.Running;

                IDeviceDriver communicationDeviceDriver = item.CommunicationDeviceDriver;
                // An item selected without a driver fails here without any request being sent.
                if (communicationDeviceDriver == null)
                {
                    DefineError(item, ErrorType.ErrorNullDriver);
                    continue;
                }

                try
                {
                    // Do change in X, starting with failing X first, fail early
                    bool hasXprotectAccount = await accountService.HasAccountAsync(communicationDeviceDriver, AccountName);
                    // An existing account gets its password updated; a missing one is created with
                    // the full subgroup set.
                    AccountAction action = hasXprotectAccount ? AccountAction.Reset : AccountAction.Add;
                    // The device is changed before the server record, so a device failure leaves
                    // the server's stored credentials untouched.
                    await accountService.SetAccountAsync(communicationDeviceDriver, action, AccountName, newPassword);

                    // Set xpr
                    ICredentialsService credentialsService = new XProtectCredentialsService(item.Device);
                    // Stores the same name and password in the server's hardware record; this runs
                    // only after the device accepted them.
                    credentialsService.SetCredentials(AccountName, newPassword);
                }
                catch (AccountException e) when (e.Message != "Credentials could not be set") // 2 different credential setup errors, account and XProtect
                {
                    // The filter excludes the credential service's message. A failure storing
                    // credentials on the server is therefore not caught here and ends the whole
                    // loop with that exception. Device account errors mark only this item.
                    Log.Error("Account error for " + item.Name + ": " + e.Message);
                    DefineError(item, ErrorType.ErrorAccountDevice);
                    Tracker.Instance.TrackError("Account Problem",e);
                    continue;
                }
                catch (DeviceDriverException e)
                {
                    // A DeviceDriverException from either device call marks a connection error,
                    // and the loop moves to the next item.
                    Log.Error("Connection error for " + item.Name + ": " + e.Message);
                    DefineError(item, ErrorType.ErrorConnection);
                    continue;
                }

                // User changes to the shared account name only after both steps succeed.
                item.User = AccountName;
                item.ProgressStatus = ProgressStatus.Done;

                // Progress is raised here on success; error paths raise it through DefineError.
                OnNewProgress?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the first matching reason in priority order: duplicate host, no driver,
        /// disabled, not responding, unknown status. Any other case gives an empty string.
        /// </summary>
        private string GetDeviceInfoMessage(DeviceState deviceState, bool isDuplicate, bool isDriverAvailable)
        {
            if (isDuplicate)
            {
                return Resources.PasswordResetDeviceDetailsDuplicate;
            }
            else if (!isDriverAvailable)
            {
                return Resources.PasswordResetDeviceDetailsNoDriver;
            }
            else if (deviceState.IsDisabled)
            {
                return Resources.PasswordResetDeviceDetailsStatusDisabled;
            }
            else if (deviceState.DeviceStatus == Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.NotResponding)
            {
                return Resources.PasswordResetDeviceDetailsStatusConnectionBroken;
            }
            else if (deviceState.DeviceStatus == Telvonex.OptimizerCommon.Util.DeviceState.DeviceStatus.Unknown)
            {
                return Resources.PasswordResetDeviceDetailsStatusUnknown;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Error is set before the status, so a view reacting to the Error status already sees the
        /// error type.
        /// </summary>
        private void DefineError(ProgressDataItem item, ErrorType error)
        {
            item.Error = error;
            item.ProgressStatus = ProgressStatus.Error;
            OnNewProgress?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Finds a driver from the first enabled camera under the hardware, then a speaker, then an
        /// output, and asks the driver factory for a compatible driver. Returns null when there is
        /// no master site, no such child item or no compatible driver.
        /// </summary>
        private IDeviceDriver GetDriverFromDevice(Telvonex.OptimizerCommon.Util.Device device)
        {
            if (client == null)
            {
                // Without a master site the config client can't be created. Returning null makes
                // the device unsupported with the no-driver message.
                if (EnvironmentManager.Instance.MasterSite?.ServerId == null)
                {
                    Log.Error("Failed to get device driver - no master site found");
                    return null;
                }
               
                client = new Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient();
                client.ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname;
                client.Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport;
                client.Initialize();
            }

            FQID deviceFqid = null;

            ConfigurationItem deviceItem = (ConfigurationItem)device.UserData;
            if (deviceItem != null)
            {
                // The ?? chain stops at the first kind that yields an item, so hardware with an
                // enabled camera never queries speakers or outputs.
                deviceFqid = FindSubItemOfTypeFromHardware(deviceItem, "Camera", client);
                
                deviceFqid = deviceFqid ?? FindSubItemOfTypeFromHardware(deviceItem, "Speaker", client);
                deviceFqid = deviceFqid ?? FindSubItemOfTypeFromHardware(deviceItem, "Output", client);
            }

            IDeviceDriver driver = deviceFqid != null ? CameraAssistantDeviceDriverFactory.GetCompatibleDriverFromDevice(deviceFqid) : null;

            // Logging is turned off on every driver created here.
            if(driver!=null)
                driver.LoggingEnabled = false;

            return driver;
        }

        /// <summary>
        /// Walks two levels under the hardware: first the "&lt;type&gt;Folder" child, then that
        /// folder's first enabled child of the type. It then reads the child's Id property to look
        /// up the platform item. For example, "Speaker" looks for a "SpeakerFolder" and then an
        /// enabled "Speaker".
        /// </summary>
        private FQID FindSubItemOfTypeFromHardware(ConfigurationItem configItem, string itemType, Telvonex.OptimizerCommon.Administration.MipSdk.ConfigApiClient client)
        {
            ConfigurationItem subItem = client.GetChildItems(configItem.Path).FirstOrDefault(c => c.ItemType == itemType + "Folder");

            if (subItem == null)
                return null;

            ConfigurationItem subItemWithDevices = client.GetChildItems(subItem.Path).FirstOrDefault(c => c.ItemType == itemType && c.EnableProperty.Enabled);

            if (subItemWithDevices == null)
                return null;

            Property subItemIdProperty = subItemWithDevices.Properties.FirstOrDefault(c => c.Key == "Id");

            if (subItemIdProperty?.Value == null)
                return null;

            try
            {
                Guid kind = GetKindByItemType(itemType);
                // The Id is parsed as a Guid. A malformed value throws FormatException, which the
                // general catch rethrows.
                return Configuration.Instance.GetItem(new Guid(subItemIdProperty.Value), kind)?.FQID;
            }
            catch(NullReferenceException)
            {
                // A null reference during the lookup counts as no item and yields null, like the
                // other misses.
                return null;
            }
            catch (Exception e)
            {
                // Matched by type name, not by type. Only this server-configuration failure
                // becomes null; every other exception propagates out of the constructor.
                if (e.GetType().Name == "GetServerConfigurationException")
                {
                    // Hardware have probably no Kinds like speakers, output and so on. The query is thus fails.
                    Log.Error("Sub item from hardware failed (" + configItem.DisplayName + "): " + e.Message);

                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Maps config-tree item type names to platform Kind GUIDs. This class passes in only
        /// Camera, Speaker and Output.
        /// </summary>
        private Guid GetKindByItemType(string itemType)
        {
            switch (itemType)
            {
                case "Hardware":
                    return VideoOS.Platform.Kind.Hardware;
                case "Camera":
                    return VideoOS.Platform.Kind.Camera;
                case "Speaker":
                    return VideoOS.Platform.Kind.Speaker;
                case "Microphone":
                    return VideoOS.Platform.Kind.Microphone;
                case "Metadata":
                    return VideoOS.Platform.Kind.Metadata;
                case "Output":
                    return VideoOS.Platform.Kind.Output;
                case "InputEvent":
                    return VideoOS.Platform.Kind.InputEvent;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
