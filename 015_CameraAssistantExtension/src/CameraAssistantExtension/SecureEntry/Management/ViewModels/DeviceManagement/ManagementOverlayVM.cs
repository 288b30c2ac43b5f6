/*
 * Drives the add/edit device overlay. InitForm fills the form from a device model, or from
 * defaults when given null, and opens it. Each field validates itself as it is set, using
 * ObservableValidator's data-annotation attributes, and the add and update commands revalidate
 * everything before calling the device management service with a request built from the current
 * fields. The overlay closes only on success. Service failures are logged and leave the overlay
 * open with the entered values, while any other exception is tracked by the command.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Windows.Input;
using CameraAssistantExtension.Common.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using Telvonex.LoggerRegistryConfig;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    class ManagementOverlayVM : OverlayVM
    {
        readonly IDeviceManagementService deviceManagementService;

        string id;
        /// <summary>
        /// ETag of the model being edited, captured by InitForm and sent with UpdateAsync.
        /// </summary>
        string defaultViewEtag;
        string host;
        string username;
        string password;
        string name;
        bool isNewDevice;
        int port = DeviceManagementDefinitions.DefaultPort;

        public ManagementOverlayVM() : this(new NullDeviceManagementService())
        {

        }

        public ManagementOverlayVM(IDeviceManagementService deviceManagementService)
        {
            this.deviceManagementService = deviceManagementService ?? throw new ArgumentNullException(nameof(deviceManagementService));
        }

        public DeviceRequestData DeviceRequestData
        {
            // Built anew on each read, so it reflects the fields at the moment of the service
            // call.
            get => new DeviceRequestData(Id, Host, Port, Name, Username, Password);
        }

        public bool IsNewDevice
        {
            get => isNewDevice;
            private set
            {
                // The setter raises a change only through Title, so InitForm raises IsNewDevice
                // itself.
                isNewDevice = value;
                Title = isNewDevice ? Resources.SecureEntryDeviceManagementAddDevice : Resources.SecureEntryDeviceManagementEditDevice;
            }
    }

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        [Required]
        [StringLength(DeviceManagementDefinitions.MaxHostLength)]
        [HostNameValidation]
        public string Host
        {
            get => host;
            // Passing true validates on every set, so errors appear as the user types.
            set => SetProperty(ref host, value, true);
        }

        [Range(1, DeviceManagementDefinitions.MaxPort)]
        public int Port
        {
            get => port;
            set => SetProperty(ref port, value, true);
        }

        [StringLength(DeviceManagementDefinitions.MaxNameLength)]
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value, true);
        }

        [Required]
        [StringLength(DeviceManagementDefinitions.MaxUserLength, MinimumLength = 1)]
        public string Username
        {
            get => username;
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
            get => new AsyncRelayCommand(async () =>
            {
                try
                {
                    Tracker.Instance.TrackEvent("Secure Entry Add Device");

                    // Checks every field, including ones never touched, before any service call.
                    ValidateAllProperties();
                    if (HasErrors)
                    {
                        return;
                    }

                    // Set only after validation passes; the finally block clears it on every path.
                    IsLoading = true;

                    // If AddDeviceAsync returns false the overlay stays open, keeping the entries
                    // for another try.
                    if (await AddDeviceAsync())
                    {
                        Show = false;
                    }
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex,
                        "Add Secure Entry Device");
                }
                finally
                {
                    IsLoading = false;
                }
            });
        }

        public ICommand UpdateDeviceCommand
        {
            get => new AsyncRelayCommand(async () =>
            {
                try
                {
                    Tracker.Instance.TrackEvent("Secure Entry Update Device");

                    ValidateAllProperties();
                    if (HasErrors)
                    {
                        return;
                    }

                    IsLoading = true;

                    if (await UpdateDeviceAsync())
                    {
                        Show = false;
                    }
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex,
                        "Update Secure Entry Device");
                }
                finally
                {
                    IsLoading = false;
                }
            });
        }

        public void InitForm(SecureEntryDeviceModel deviceModel)
        {
            // With a null model every field becomes null and the port takes its default, and the
            // form is treated as a new device.
            Id = deviceModel?.Id;
            defaultViewEtag = deviceModel?.DefaultViewEtag;
            Name = deviceModel?.Name;
            Username = deviceModel?.User;
            Host = deviceModel?.Host;
            Port = deviceModel == null ? DeviceManagementDefinitions.DefaultPort : deviceModel.Port;

            InitForm(deviceModel == null);
        }

        void InitForm(bool isNewDevice)
        {
            IsNewDevice = isNewDevice;
            OnPropertyChanged(nameof(IsNewDevice));

            // The password is never taken from the model, so it must be entered again each time
            // the form opens.
            Password = null;

            // Clears errors that the setters above raised, such as a required Host on an empty
            // form, so the form opens without error marks.
            ClearErrors();
            Show = true;
        }

        async Task<bool> AddDeviceAsync()
        {
            try
            {
                DeviceResourceDefaultView device = await deviceManagementService.AddAsync(DeviceRequestData);

                Id = device.Id;

                // The returned Id is stored on the form; an empty Id counts as failure.
                return !string.IsNullOrEmpty(device.Id);
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                Log.Error("Could not add device to Secure Entry", ex);

                return false;
            }
        }

        async Task<bool> UpdateDeviceAsync()
        {
            try
            {
                await deviceManagementService.UpdateAsync(DeviceRequestData, defaultViewEtag);

                // Success means only that UpdateAsync threw no service exception.
                return true;
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                Log.Error("Could not update Secure Entry device", ex);

                return false;
            }
        }
    }
}
