/*
 * Builds a tree of folders and devices of one device kind (camera, speaker or output) from the
 * Configuration API. FindAllAsync starts at the kind's group-folder root, and GetFoldersAndDevices
 * recurses through it: each group becomes a Folder, and LoadGroupChildren fills that Folder with
 * subgroup folders and with the devices returned by GetDevices. A depth limit leaves deeper groups
 * unloaded until LoadFolderAsync fills them later. All instances share one static ConfigApiClient
 * that Init creates on first use, so Init must run before any lookup. Each Device carries
 * Device_OnDeviceDetailsRequest, which fetches driver details and the password only when it is
 * called.
 */
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// With this helper you get a view only list of cameras. (Originally intended for C# clients to view cameras)
    /// </summary>
    [Localizable(false)]
    public class DeviceTreeFinder
    {
        /// <summary>
        /// Strips trailing " - Camera N", " - Speaker N" and " - Output N" suffixes, each of which
        /// may repeat, from the end of a name. For example, "Entrance - Camera 1" becomes
        /// "Entrance". It is used only when one device per host is shown, so that device is named
        /// after its hardware.
        /// </summary>
        private static readonly Regex SingleDeviceNamePurgeRegex = new Regex("(?:( - Camera \\d+))*(?:( - Speaker \\d+))*(?:( - Output \\d+))*$", RegexOptions.Compiled);
        /// <summary>
        /// This client is static and shared by every instance and every device kind. Init creates
        /// it once, from the master site's address, and later instances reuse it.
        /// </summary>
        private static ConfigApiClient client;

        /// <summary>
        /// Selects the item type names that are matched in the configuration tree. Only
        /// Kind.Camera, Kind.Speaker and Kind.Output are recognised, and GetDeviceGroupFolderName
        /// throws for any other kind.
        /// </summary>
        private readonly Guid deviceKind;
        /// <summary>
        /// When true, device names lose their channel suffix and GetDevices keeps a single device
        /// per host.
        /// </summary>
        private readonly bool onlyShowOneDevicePerHost;

        public DeviceTreeFinder(Guid deviceKind, bool onlyShowOneDevicePerHost = false)
        {
            this.deviceKind = deviceKind;
            this.onlyShowOneDevicePerHost = onlyShowOneDevicePerHost;
        }

        /// <summary>
        /// Depth counts group levels. With depth 1, the top groups are created but left unloaded.
        /// With depth 2, those groups get their devices and empty subgroup shells. The default
        /// loads the whole tree. Init runs on the caller's thread before the work moves to the
        /// thread pool.
        /// </summary>
        public Task<IEnumerable<Folder>> FindAllAsync(int depth = int.MaxValue, CancellationToken ct = default(CancellationToken))
        {
            Init();

            return Task.Run(() =>
            {
                try
                {
                    // The root path is "/" plus the kind's group-folder name, for example
                    // "/CameraGroupFolder". Because GetDeviceGroupFolderName runs inside the task,
                    // an unsupported kind faults the returned task instead of throwing
                    // synchronously.
                    return GetFoldersAndDevices(client.GetItem("/" + GetDeviceGroupFolderName()), depth, null, ct);
                }
                catch (ObjectDisposedException)
                {
                    // A disposed client gives an empty tree rather than a faulted task.
                    return new List<Folder>();
                }
            });
        }

        /// <summary>
        /// Fills a folder that FindAllAsync left unloaded. The depth follows the same rules as
        /// FindAllAsync, with depth 1 counting the given folder itself.
        /// </summary>
        public async Task LoadFolderAsync(Folder folder, int depth, CancellationToken ct = default)
        {
            Init();

            // Nothing is fetched when the folder and every subfolder within the requested depth
            // are already loaded. Otherwise the folder's children are read again and its lists are
            // replaced.
            if (IsFolderFullyLoaded(folder, depth))
            {
                return;
            }

            // Folders built by GetFoldersAndDevices keep their group ConfigurationItem as
            // UserData. A folder created any other way cannot be loaded here.
            if (!(folder.UserData is ConfigurationItem folderConfigurationItem))
            {
                throw new ArgumentException("Folder without ConfigurationItem cannot be loaded");
            }

            await Task.Run(() =>
            {
                try
                {
                    // The item passed in is a group, so its children are read here and attached to
                    // this folder directly.
                    ct.ThrowIfCancellationRequested();
                    LoadGroupChildren(folder, folderConfigurationItem, depth, ct);
                }
                catch (ObjectDisposedException)
                {
                    // Server is unavailable
                }
            });
        }

        /// <summary>
        /// Reads the master site's hostname and port from the platform environment. Initialize is
        /// called only when the client is first created.
        /// </summary>
        private void Init()
        {
            if (client == null)
            {
                client = new ConfigApiClient
                {
                    ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
                };
                client.Initialize();
            }
        }

        /// <summary>
        /// Worked example with depth 2: the folder must be loaded, and each subfolder is then
        /// checked at depth 1, so it must be loaded too. Its own subfolders are checked at depth 0,
        /// which always counts as loaded.
        /// </summary>
        private bool IsFolderFullyLoaded(Folder folder, int depth)
        {
            if (depth <= 0)
            {
                return true;
            }

            if (!folder.IsLoaded)
            {
                return false;
            }

            return folder.FolderList.All(f => IsFolderFullyLoaded(f, depth - 1));
        }

        /// <summary>
        /// Builds a Device only when the hardware model is recognised as a Telvonex device and the
        /// platform knows the item. Any failure gives false and a null device.
        /// </summary>
        private bool TryGetTelvonexDevice(ConfigurationItem configItem, Folder parentFolder, out Device device, out int videoChannel)
        {
            var deviceConfig = new DeviceConfigurationItems();
            device = null;
            videoChannel = -1;

            // Fails, with a log entry, when the item has no Id or its hardware settings cannot be
            // read.
            if (!InitDeviceConfigurationItems(deviceConfig, configItem, out var hardwareConfigItem, out var deviceId))
            {
                Log.Error("Init device configuration items failed");
                return false;
            }

            // The model, host, ports and user name all come from the parent hardware item, not
            // from the channel item.
            GetDeviceHardwareDetails(hardwareConfigItem, out var deviceModel, out var deviceHost, out var httpPort, out var httpsPort, out var username);

            // Hardware whose model DeviceHelper does not recognise is skipped without logging.
            if (!DeviceHelper.IsTelvonexDevice(deviceModel, out var telvonexDeviceType, out var multichannel))
            {
                return false;
            }

            // The item's own type overrides the type derived from the model, so a speaker or
            // output channel on recognised hardware is typed by its channel.
            if (configItem.ItemType == "Speaker")
            {
                telvonexDeviceType = DeviceType.Speaker;
            }
            else if (configItem.ItemType == "Output")
            {
                telvonexDeviceType = DeviceType.Output;
            }

            var channelProperty = deviceConfig.DeviceConfigurationItem.Properties.FirstOrDefault(p => p.Key.Equals("Channel"))?.Value;
            // int.TryParse sets 0 when the Channel property is missing or not numeric, so the
            // initial -1 never survives. GetDevices treats such a device as channel 0.
            int.TryParse(channelProperty, out videoChannel);

            // The device must also be known to the platform configuration under this kind. The Id
            // has already been parsed as a Guid in InitDeviceConfigurationItems.
            var platformItem = VideoOS.Platform.Configuration.Instance.GetItem(new Guid(deviceId), deviceKind);
            if (platformItem == null)
            {
                return false;
            }

            var fqid = platformItem.FQID;

            // Firmware, serial number and password start empty, and the security options start as
            // null. The FQID goes in the position that Device_OnDeviceDetailsRequest later reads
            // back as UserData and casts to FQID. The last flag is false here, while the copy
            // built by the details request passes true.
            device = new Device(GetFriendlyDeviceName(configItem),
                fqid.ObjectId.ToString(),
                telvonexDeviceType,
                deviceHost,
                fqid.ServerId?.ServerHostname,
                deviceModel,
                string.Empty,
                string.Empty,
                username,
                string.Empty,
                httpPort,
                httpsPort,
                parentFolder,
                new List<FolderData>(),
                null,
                fqid,
                Device_OnDeviceDetailsRequest,
                false);

            return true;
        }

        private string GetFriendlyDeviceName(ConfigurationItem configItem)
        {
            // With one device per host, the Name property is purged of its suffix. For example,
            // "Lobby - Camera 2 - Speaker 1" becomes "Lobby".
            string name = configItem.Properties.FirstOrDefault(id => id.Key.Equals("Name"))?.Value;
            if (onlyShowOneDevicePerHost)
            {
                name = SingleDeviceNamePurgeRegex.Replace(name, string.Empty);
            }

            return name;
        }

        private bool InitDeviceConfigurationItems(DeviceConfigurationItems deviceConfigurationItems, ConfigurationItem configItem, out ConfigurationItem hardwareConfigurationItem, out string deviceId)
        {
            // Returns false when the Id property is missing or empty, and
            // hardwareConfigurationItem is then null.
            deviceId = configItem.Properties.FirstOrDefault(id => id.Key.Equals("Id"))?.Value;

            if (deviceId == null || deviceId.Length == 0)
            {
                hardwareConfigurationItem = null;
                return false;
            }

            // The hardware key is the text between the first pair of square brackets in the parent
            // path. For example, "Hardware[x]/CameraFolder" splits into "Hardware", "x" and
            // "/CameraFolder", which gives "Hardware[x]".
            var path = configItem.ParentPath.Split('[', ']');
            var hardwarePath = "Hardware[" + path[1] + "]";
            hardwareConfigurationItem = client.GetItem(hardwarePath);

            try
            {
                deviceConfigurationItems.PopulateConfigurationItems(hardwareConfigurationItem, deviceKind, Guid.Parse(deviceId), client);
                // The hardware item that PopulateConfigurationItems provides replaces the one just
                // fetched. Only an InterconnectedException is caught and turned into false.
                hardwareConfigurationItem = deviceConfigurationItems.HardwareConfigurationItem;
            }
            catch (InterconnectedException e)
            {
                Log.Error("Could not get device settings", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A group yields one Folder. A group folder yields the Folders of all its groups, attached
        /// to the same parent and one depth level lower. Any other item type yields an empty list.
        /// </summary>
        private IEnumerable<Folder> GetFoldersAndDevices(ConfigurationItem item, int depth, Folder parent, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            var folders = new List<Folder>();
            if (IsGroup(item.ItemType))
            {
                var folder = new Folder(item.DisplayName, item.Path, parent, item);
                folders.Add(folder);

                // When depth is 0, the Folder is created without its children and stays unloaded
                // until LoadFolderAsync is called.
                if (depth > 0)
                {
                    LoadGroupChildren(folder, item, depth, ct);
                }
            }
            else if (IsGroupFolder(item.ItemType))
            {
                foreach (var child in GetItemChildren(item))
                {
                    folders.AddRange(GetFoldersAndDevices(child, depth - 1, parent, ct));
                }
            }

            // Sibling folders are ordered by name using culture-sensitive string comparison.
            folders.Sort((a, b) => a.Name.CompareTo(b.Name));
            return folders;
        }

        /// <summary>
        /// Reads a group item's subgroups and devices into its folder, parented to that folder, and
        /// marks it loaded once both lists are in place.
        /// </summary>
        private void LoadGroupChildren(Folder folder, ConfigurationItem groupItem, int depth, CancellationToken ct)
        {
            // Both lists start as the folder's current ones, so a group without a subgroup folder
            // or device folder child keeps what it already had.
            var folderList = folder.FolderList;
            var deviceList = folder.DeviceList;

            foreach (var child in GetItemChildren(groupItem))
            {
                if (IsGroupFolder(child.ItemType))
                {
                    // The same depth is passed on, because GetFoldersAndDevices lowers it when it
                    // visits the groups inside this group folder.
                    folderList = GetFoldersAndDevices(child, depth, folder, ct);
                }
                else if (IsDeviceFolder(child.ItemType))
                {
                    deviceList = GetDevices(child, folder, ct);
                }
            }

            // The lists are assigned, and IsLoaded is set, only after the loop. A cancellation
            // thrown during the loop therefore leaves the folder exactly as it was.
            folder.FolderList = folderList;
            folder.DeviceList = deviceList;
            folder.IsLoaded = true;
        }

        /// <summary>
        /// Collects the supported devices under one device folder, grouped by host so that
        /// one-per-host filtering can work, and returns them sorted by name.
        /// </summary>
        private IEnumerable<Device> GetDevices(ConfigurationItem deviceFolderItem, Folder parentFolder, CancellationToken ct)
        {
            var devicesPerHost = new Dictionary<string, List<Device>>();

            foreach (var child in GetItemChildren(deviceFolderItem))
            {
                ct.ThrowIfCancellationRequested();

                if (!IsDevice(child.ItemType))
                {
                    continue;
                }

                // Children that are not recognised hardware or unknown to the platform are skipped
                // silently.
                if (!TryGetTelvonexDevice(child, parentFolder, out var device, out var channel))
                {
                    continue;
                }

                if (!devicesPerHost.TryGetValue(device.Host, out var devices))
                {
                    devices = new List<Device>();
                    devicesPerHost.Add(device.Host, devices);
                }

                // The first device seen for a host is kept until a channel 0 device arrives and
                // replaces it. For example, channels 2, 0 and 1 on one host leave only channel 0.
                if (onlyShowOneDevicePerHost)
                {
                    if (!devices.Any() || channel == 0)
                    {
                        devices.Clear();
                        devices.Add(device);
                    }
                }
                else
                {
                    devices.Add(device);
                }
            }

            // The host grouping is flattened, then the list is sorted by name because dictionary
            // order is not defined.
            var devicesList = devicesPerHost.Values.SelectMany(d => d).ToList();
            devicesList.Sort((a, b) => a.Name.CompareTo(b.Name));
            return devicesList;
        }

        /// <summary>
        /// Uses GetDeviceGroupFolderName, so this check throws for an unsupported kind.
        /// </summary>
        private bool IsGroupFolder(string itemType)
        {
            return itemType == GetDeviceGroupFolderName();
        }

        /// <summary>
        /// Returns false for any kind other than camera, speaker or output.
        /// </summary>
        private bool IsGroup(string itemType)
        {
            if (deviceKind == Kind.Camera)
            {
                return itemType == "CameraGroup";
            }

            if (deviceKind == Kind.Speaker)
            {
                return itemType == "SpeakerGroup";
            }

            if (deviceKind == Kind.Output)
            {
                return itemType == "OutputGroup";
            }

            return false;
        }

        private bool IsDeviceFolder(string itemType)
        {
            if (deviceKind == Kind.Camera)
            {
                return itemType == "CameraFolder";
            }

            if (deviceKind == Kind.Speaker)
            {
                return itemType == "SpeakerFolder";
            }

            if (deviceKind == Kind.Output)
            {
                return itemType == "OutputFolder";
            }

            return false;
        }

        /// <summary>
        /// The device item type name comes from DeviceHelper for the current kind.
        /// </summary>
        private bool IsDevice(string itemType)
        {
            return DeviceHelper.GetDeviceTypeKindName(deviceKind) == itemType;
        }

        /// <summary>
        /// Names the root item type of the group tree for the current kind. Any other kind throws
        /// NotImplementedException.
        /// </summary>
        private string GetDeviceGroupFolderName()
        {
            if (deviceKind == Kind.Camera)
            {
                return "CameraGroupFolder";
            }

            if (deviceKind == Kind.Speaker)
            {
                return "SpeakerGroupFolder";
            }

            if (deviceKind == Kind.Output)
            {
                return "OutputGroupFolder";
            }

            throw new NotImplementedException();
        }

        private IEnumerable<ConfigurationItem> GetItemChildren(ConfigurationItem item)
        {
            // Children are fetched from the server once and then cached on the item.
            // ChildrenFilled is set even when the server returns null, so later calls return an
            // empty list without asking the server again.
            var children = item.ChildrenFilled ? item.Children : client.GetChildItems(item.Path);
            item.ChildrenFilled = true;
            item.Children = children;

            if (children != null)
            {
                return children;
            }

            return new List<ConfigurationItem>();
        }

        /// <summary>
        /// Both ports start at their defaults of 80 and 443. An address beginning with "https"
        /// sends the HTTPS port by ref to GetHostFromAddress, and any other address sends the HTTP
        /// port. The port that is not passed keeps its default.
        /// </summary>
        private void GetDeviceHardwareDetails(ConfigurationItem hardwareItem, out string model, out string host, out int httpPort, out int httpsPort, out string userName)
        {
            httpPort = 80;
            httpsPort = 443;

            model = hardwareItem.Properties.FirstOrDefault(id => id.Key == "Model")?.Value;
            userName = hardwareItem.Properties.FirstOrDefault(id => id.Key == "UserName")?.Value;

            var address = hardwareItem.Properties.FirstOrDefault(id => id.Key == "Address")?.Value;
            if (address.StartsWith("https"))
            {
                host = DeviceHelper.GetHostFromAddress(address, ref httpsPort);
            }
            else
            {
                host = DeviceHelper.GetHostFromAddress(address, ref httpPort);
            }
        }

        /// <summary>
        /// Reads only the first child of the driver settings. Keys are matched by prefix, such as
        /// "hardware/FirmwareVersion/", and the MAC address is stored as the serial number.
        /// </summary>
        private void GetDeviceDriverDetails(ConfigurationItem hardwareDriverSettings, out string modelName, out string firmwareVersion, out string serialNumber, out int httpsPort, out SecurityOptions securityOptions)
        {
            var https = false;
            modelName = string.Empty;
            firmwareVersion = string.Empty;
            serialNumber = string.Empty;
            httpsPort = 443;
            securityOptions = SecurityOptions.None;

            foreach (var property in hardwareDriverSettings.Children[0].Properties)
            {
                if (property.Key.StartsWith("hardware/MacAddress/"))
                {
                    serialNumber = property.Value;
                }
                else if (property.Key.StartsWith("hardware/FirmwareVersion/"))
                {
                    firmwareVersion = property.Value;
                }
                else if (property.Key.StartsWith("hardware/HTTPSEnabled/"))
                {
                    // HTTPS counts as enabled only when the value is "yes", compared without
                    // regard to case.
                    https = property.Value.ToLower().Equals("yes");
                }
                else if (property.Key.StartsWith("hardware/HTTPSPort/"))
                {
                    // A value that is not numeric makes int.Parse throw FormatException, which
                    // leaves this method.
                    httpsPort = int.Parse(property.Value);
                }
                else if (property.Key.StartsWith("hardware/AuthenticationType/"))
                {
                    if (property.Value == "Digest")
                    {
                        securityOptions = SecurityOptions.ForceDigest;
                    }
                }
                else if (property.Key.StartsWith("hardware/DetectedModelName/"))
                {
                    modelName = property.Value;
                }
            }

            // HTTPS wins over Digest whatever order the keys arrive in. For example, Digest
            // authentication together with HTTPSEnabled "yes" gives ForceHttps.
            if (https)
            {
                securityOptions = SecurityOptions.ForceHttps;
            }
        }

        /// <summary>
        /// Invoked with the Device as sender. It reads hardware settings through the FQID stored as
        /// the device's UserData, then returns a new Device rather than changing the old one.
        /// Identity, host, user name and HTTP port are copied, while model, firmware, serial,
        /// password, HTTPS port and security options come from the driver settings.
        /// </summary>
        private Device Device_OnDeviceDetailsRequest(object sender, EventArgs e)
        {
            var deviceConfigurationItems = new DeviceConfigurationItems();
            var device = (Device)sender;

            deviceConfigurationItems.PopulateConfigurationItems((FQID)device.UserData);

            GetDeviceDriverDetails(deviceConfigurationItems.HardwareSettingsConfigurationItem, out var modelName, out var firmwareVersion, out var serialNumber, out var httpsPort, out var securitySettings);
            var password = deviceConfigurationItems.GetPassword();

            return new Device(device.Name,
                device.Id,
                device.DeviceType,
                device.Host,
                device.RecordingServerHost,
                modelName,
                firmwareVersion,
                serialNumber,
                device.UserName,
                password,
                device.HttpPort,
                httpsPort,
                device.ParentFolder,
                device.RelatedFolders,
                securitySettings,
                device.UserData,
                device.DetailsRequestCallback,
                true);
        }
    }
}
