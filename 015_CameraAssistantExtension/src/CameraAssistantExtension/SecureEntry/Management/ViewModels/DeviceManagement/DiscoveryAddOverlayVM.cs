/*
 * Drives the overlay that asks for one username and password and registers the selected discovered
 * devices with the device management service. InitForm loads the rows, resets the form and shows
 * the overlay. The add command validates the credentials, sends one add request per selected row,
 * and hides the overlay only when every request succeeded. Success tells the owner, once Show
 * turns false, whether the whole batch went through.
 */
using System;

using System.Collections.Generic;

using System.ComponentModel.DataAnnotations;

using System.Linq;

using System.Threading.Tasks;

using System.Windows.Input;

using Telvonex.LoggerRegistryConfig;

using CameraAssistantExtension.Properties;

using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;

using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    internal class DiscoveryAddOverlayVM : OverlayVM
    {
        private readonly IDeviceManagementService deviceManagementService;

        private string username;
        private string password;

        /// <summary>
        /// Uses NullDeviceManagementService so the overlay can be built without a real service.
        /// </summary>
        public DiscoveryAddOverlayVM()
            : this(new NullDeviceManagementService())
        {
        }

        public List<DiscoveredDeviceModel> DevicesToAdd { get; } = new List<DiscoveredDeviceModel>();

        public DiscoveryAddOverlayVM(IDeviceManagementService deviceManagementService)
        {
            this.deviceManagementService = deviceManagementService ?? throw new ArgumentNullException(nameof(deviceManagementService));
        }

        public bool Success { get; private set; }

        [Required]
        [StringLength(DeviceManagementDefinitions.MaxUserLength, MinimumLength = 1)]
        public string Username
        {
            get => username;
            // Passing true validates on each assignment, so the Required and StringLength rules
            // raise errors as the value changes.
            set => SetProperty(ref username, value, true);
        }

        [Required]
        [StringLength(DeviceManagementDefinitions.MaxPasswordLength, MinimumLength = 1)]
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value, true);
        }

        public ICommand AddDeviceCommand
        {
            get
            {
                return new AsyncRelayCommand(async () =>
                {
                    await RunAddDevicesCommandAsync();
                });
            }
        }

        /// <summary>
        /// Must be called before each use. It clears Success from the previous run, so a later
        /// close does not report an old success.
        /// </summary>
        public void InitForm(IEnumerable<DiscoveredDeviceModel> deviceModels)
        {
            Success = false;

            DevicesToAdd.Clear();
            DevicesToAdd.AddRange(deviceModels);

            // Setting the credentials to null runs validation and records errors. ClearErrors must
            // follow so the form opens without errors showing.
            Username = null;
            Password = null;
            ClearErrors();
            UpdateTitle();

            Show = true;
        }

        private async Task RunAddDevicesCommandAsync()
        {
            try
            {
                // Tracked before validation, so attempts that fail validation are counted too.
                // DeviceCount is every row passed in, not only the selected ones.
                Tracker.Instance.TrackEvent("Secure Entry Add Discovered Devices", "DeviceCount", DevicesToAdd.Count);

                ValidateAllProperties();
                if (HasErrors)
                {
                    return;
                }

                IsLoading = true;

                // If any device fails, the overlay stays open. Rows that were added have already
                // been unselected, so a retry sends only the failed ones.
                if (await AddDevicesAsync())
                {
                    Show = false;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Add Discovered Secure Entry Devices");
            }
            finally
            {
                // Also runs after the validation early return, where IsLoading was never set.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Returns true only when no selected row threw SecureEntryDeviceManagementException.
        /// Exceptions of other types leave this method and are tracked by
        /// RunAddDevicesCommandAsync.
        /// </summary>
        private async Task<bool> AddDevicesAsync()
        {
            try
            {
                var success = true;

                foreach (var deviceModel in DevicesToAdd.Where(dta => dta.IsSelected))
                {
                    try
                    {
                        // The first and fourth arguments are null. Address and HTTPS port come
                        // from the row, and the same credentials are used for every device.
                        var deviceRequest = new DeviceRequestData(null,
                                                                  deviceModel.DeviceInfo.IpV4Address,
                                                                  deviceModel.DeviceInfo.HttpsPort,
                                                                  null,
                                                                  Username,
                                                                  Password);

                        await deviceManagementService.AddAsync(deviceRequest,default);
                        deviceModel.IsSelected = false;
                    }
                    catch (SecureEntryDeviceManagementException)
                    {
                        // One failed device marks the batch as failed, but the loop still goes on
                        // to the next selected row.
                        success = false;
                    }
                }

                Success = success;
                return success;
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                Log.Error($"Could not add device to Secure Entry", ex);
                return false;
            }
        }

        /// <summary>
        /// The count uses IsSelected. For example, with three rows of which two are selected, the
        /// format receives 2.
        /// </summary>
        private void UpdateTitle() => Title = string.Format(Resources.SecureEntryDeviceManagementAddDevicesFormat,
                                                            DevicesToAdd.Count(dta => dta.IsSelected));
    }
}
