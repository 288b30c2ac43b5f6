/*
 * Matches the management server's recording servers and their enabled devices against the sites,
 * organizations and devices that the site controller service reports, and pushes missing devices
 * and name changes back to it. GetRecordingServersDataAsync builds one RecServerScData per
 * recording-server host by matching the host's resolved IPs to each site's local IPs, then probes
 * unmatched hosts directly. UpdateDeviceInformationAsync compares the enabled local devices with
 * the site's device list to set HasChanges and HasReadDevices, and AddDevicesAsync renames and
 * adds the difference. Every call goes through one shared SiteControllerQueries instance, which
 * SetAccessToken hands the login service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Discovery;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Organization;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.Sites;
using CameraAssistantExtension.SystemOverview.SiteController.UI;
using VideoOS.Platform.ConfigurationItems;
using CameraAssistantExtension.SystemOverview.SiteController.Services;

namespace CameraAssistantExtension.SystemOverview.SiteController
{
    internal class SiteControllerHelper
    {
        /// <summary>
        /// The single query object for this helper; SetAccessToken configures it, and every query
        /// in this class goes through it.
        /// </summary>
        private readonly SiteControllerQueries siteControllerQueries = new SiteControllerQueries();
        /// <summary>
        /// Set to true by SetAccessToken; nothing in this class reads or clears it.
        /// </summary>
        public bool IsLoggedIn { get; set; }

        /// <summary>
        /// Clock tolerance used by CheckMachinesTimeSyncAsync; a larger difference in either
        /// direction stops organization setup.
        /// </summary>
        private readonly TimeSpan maxAllowedTimeDifference = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Checks clock sync, provisions the organization and site, stores the returned
        /// organization id on recServerScData, then updates the site with the NewSiteComment
        /// resource text. Because the time check runs first, a clock skew throws
        /// SitecontrollerIAMException before anything is created.
        /// </summary>
        public async Task SetupOrganizationAndGetOrgIdAndOrgCertAsync(
            RecServerScData recServerScData,
            string siteName,
            string siteDescription,
            bool enableDataCollection
        )
        {
            await CheckMachinesTimeSyncAsync(recServerScData);
            recServerScData.Organization.Id = await siteControllerQueries.SetupOrganizationAndSiteAndProvisionSiteControllerAsync(recServerScData, siteName, siteDescription);
            await siteControllerQueries.UpdateSiteAsync(recServerScData, siteName, Properties.Resources.NewSiteComment);

            // Enabling data collection is best effort: any exception is logged and swallowed, so
            // setup still completes without it.
            try
            {
                if (enableDataCollection)
                {
                    await EnableIddDataCollectionAsync(recServerScData.Organization.Id);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to enable IDD", ex);
            }
        }

        [System.ComponentModel.Localizable(false)]
        public async Task<List<Device>> AddDevicesAsync(AddDevices item, CancellationToken ct)
        {
            var devicesNotAdded = new List<Device>();
            // A cancelled detail request returns an empty list, which the caller cannot tell from
            // "all added", and HasChanges is left untouched.
            if (!await RequestDeviceDetailsAsync(item.ScData.MilestoneDevices, ct))
            {
                return new List<Device>();
            }

            var metrics = new Dictionary<string, double>();
            // Devices without a serial number are dropped, because the serial is what is matched
            // against the site controller's device Id.
            var milestoneDevices = item.ScData.MilestoneDevices.Where(d => d?.SerialNumber != null).ToList();
            var scDevices = await siteControllerQueries.DevicesPartOfSiteAsync(item.ScData);
            // Replaces null monikers with empty strings so that the Moniker.Equals comparison
            // below cannot throw on them.
            FixNullDevices(scDevices);

            // Devices whose serial is not yet an Id on the site, whether online or not.
            var devicesToAddIncludingOffline = milestoneDevices.Where(d => !scDevices.Any(d2 => d2.Id
                .Equals(d.SerialNumber))).ToList();
            // States are only used to count offline devices for the metrics; offline devices are
            // still passed on for adding.
            var deviceStates = await DeviceStateService.Instance.GetStatesAsync(devicesToAddIncludingOffline, ct);
            var devicesOffline = deviceStates.Where(d => d.DeviceStatus != DeviceStatus.OK).Select(d => d.Device).ToList();

            var addedMilestoneDevices = milestoneDevices.Where(d => scDevices.Any(d2 => d2.Id.Equals(d.SerialNumber))).ToList();
            // Example: the site has serial "ABC" with moniker "Cam 1" while the local device is
            // named "Lobby", so the device is renamed to "Lobby".
            var devicesWithNewNiceName = milestoneDevices.Where(d => scDevices.Any(d2 => d2.Id
                .Equals(d.SerialNumber) && !d2.Moniker.Equals(d.Name))).ToList();

            await RenameSitecontrollerDevicesAsync(item, devicesWithNewNiceName);

            metrics.Add("New name devices", devicesWithNewNiceName.Count);
            if (devicesToAddIncludingOffline.Any())
            {
                // Only devices whose host resolves are sent, so an unresolvable host shows up in
                // devicesNotAdded.
                var devicesAdded = await ResolveDnsAndAddDevicesAsync(item, devicesToAddIncludingOffline);
                // Matched by serial number, so a device counts as added if a device with its
                // serial was sent.
                devicesNotAdded = devicesToAddIncludingOffline.Where(d => !devicesAdded.Any(d2 => d2.SerialNumber.Equals(d.SerialNumber))).ToList();
                // Example: 5 devices already on the site plus 3 newly added gives a count of 8.
                item.ScData.Organization.Sites.DevicesPartOfSiteCount = addedMilestoneDevices.Count + devicesAdded.Count;
                metrics.Add("Added devices", devicesAdded.Count);
                metrics.Add("Offline devices", devicesOffline.Count);
                metrics.Add("Not added devices", devicesNotAdded.Count);
            }

            // The event is sent on every run; when nothing needed adding, the metrics hold only
            // the rename count.
            Tracker.Instance.TrackEvent("Synchronize devices", null, metrics);


            // When no device needed adding, devicesNotAdded is still its initial empty list, so
            // HasChanges is also cleared.
            if (!devicesNotAdded.Any())
            {
                item.ScData.HasChanges = false;
            }

            return devicesNotAdded;
        }

        public async Task<List<Data.Json.OrganizationV3.Item>> ListOrganizationsAsync(CancellationToken ct = default)
        {
            return await siteControllerQueries.ListOrganizationsAsync(ct);
        }

        public async Task<RecServerScData> UpdateDeviceInformationAsync(RecServerScData rec,
            CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            // Started without await, so the cloud request runs while local devices are enumerated
            // and queried. It is awaited later through GetSCDevicesAsync, which turns request
            // failures into flags on rec.
            var scDevices = GetDevicesAsync(rec, ct);
            var enabledDevices = await GetEnabledMilestoneDevicesAsync(rec);
            if (!await RequestDeviceDetailsAsync(enabledDevices, ct))
            {
                // On cancellation a new, empty RecServerScData is returned instead of rec.
                return new RecServerScData();
            }

            rec.MilestoneDevices = enabledDevices;
            var scDevicesAwaited = await GetSCDevicesAsync(scDevices, rec);
            // Counts local devices whose SerialNumber equals the Serial of any site device.
            var milestoneDevicesPartOfSite = rec.MilestoneDevices.Count(d => scDevicesAwaited.Any(d2 => d2.Serial
                .Equals(d.SerialNumber)));
            rec.HasChanges = SiteControllerHasChanges(rec, scDevicesAwaited, milestoneDevicesPartOfSite);
            rec.HasReadDevices = SiteControllerHasReadDevices(rec, milestoneDevicesPartOfSite);
            return rec;
        }

        public async Task EnableIddDataCollectionAsync(string id)
        {
            await siteControllerQueries.EnableIddDataCollectionAsync(id);
        }

        /// <summary>
        /// Builds the per-host data from cloud sites, then probes each host not yet tied to a
        /// provisioned site directly and merges what the probes report.
        /// </summary>
        public async Task<Dictionary<string, RecServerScData>> GetRecordingServersDataAsync(CancellationToken ct)
        {
            var recServerScDatas = await GetSiteControllerDataFromCloudAsync(ct);
            // The probes run concurrently and are awaited together, so one probe that throws fails
            // the whole call.
            var taskList = recServerScDatas.Where(rec => !rec.Value.HasProvisionedSiteController).Select(rec => AddRecServerToListAsync(rec.Value, ct));

            foreach (var data in await Task.WhenAll(taskList))
            {
                // A non-null Id means a site controller answered on that host, so its discovery
                // and GraphQL ports are recorded.
                if (data.Item2?.Id != null)
                {
                    recServerScDatas[data.Item1].SiteControllerFound = true;
                    recServerScDatas[data.Item1].DiscoveryPort = data.Item2.Discoverport;
                    recServerScDatas[data.Item1].GraphQLPort = data.Item2.Port;
                }

                // A non-null Orgid means the site controller already belongs to an organization. A
                // minimal Organization is built, with the host name as the site hostname and no
                // nested sites.
                if (data.Item2?.Orgid != null)
                {
                    recServerScDatas[data.Item1].HasProvisionedSiteController = true;
                    recServerScDatas[data.Item1].Organization = new Data.Json.Sites.Organization
                    {
                        Id = data.Item2.Orgid,
                        Name = data.Item2.Orgname,
                        Sites = new Data.Json.Sites.Site
                        {
                            Hostname = data.Item1,
                            Version = data.Item2.Version,
                            Sites = null
                        }
                    };
                }
            }

            LogSitecontrollers(recServerScDatas);

            return recServerScDatas;
        }

        /// <summary>
        /// Passes the login service to the query object and marks the helper as logged in.
        /// </summary>
        internal void SetAccessToken(ISolmeBexLoginService solmeBexLoginService)
        {
            siteControllerQueries.SetAccessToken(solmeBexLoginService);
            IsLoggedIn = true;
        }

        private async Task<List<DeviceCloud>> GetDevicesAsync(RecServerScData rec, CancellationToken ct)
        {
            return await siteControllerQueries.DevicesPartOfSiteCloudAsync(rec);
        }

        /// <summary>
        /// Also writes the matched-device count onto the site as a side effect. Returns false, and
        /// writes nothing, when no site is attached.
        /// </summary>
        private bool SiteControllerHasReadDevices(RecServerScData rec, int milestoneDevicesPartOfSite)
        {
            if (rec.Organization?.Sites != null)
            {
                rec.Organization.Sites.DevicesPartOfSiteCount = milestoneDevicesPartOfSite;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when some enabled device is missing from the site, or a site device with the same
        /// serial has a different name, with a null site name treated as empty. Example: 4 enabled
        /// devices with 3 on the site gives true.
        /// </summary>
        private bool SiteControllerHasChanges(
            RecServerScData rec,
            List<DeviceCloud> scDevicesAwaited,
            int milestoneDevicesPartOfSite)
        {
            var addedMilestoneDevices = rec.MilestoneDevices.Where(d => scDevicesAwaited.Any(d2 => d2.Serial.Equals(d.SerialNumber) && !(d2.Name ?? string.Empty).Equals(d.Name))).ToList();
            if (milestoneDevicesPartOfSite != rec.MilestoneDevices.Count || addedMilestoneDevices.Any())
            {
                return true;
            }

            return false;
        }

        private void FixNullDevices(List<Data.Json.Devices.Device> scDevicesAwaited)
        {
            // Mutates the list in place, so later comparisons and the caller see empty strings
            // instead of nulls.
            foreach (var device in scDevicesAwaited.Where(device => device.Moniker == null))
            {
                Log.Error($"Moniker for {device.Id} is null!");
                device.Moniker = string.Empty;
            }
        }

        /// <summary>
        /// Enumerates devices under every path of the host on the thread pool, since one host can
        /// hold several recording servers. Disabled devices are then filtered out using
        /// DeviceStateService.
        /// </summary>
        private async Task<List<Device>> GetEnabledMilestoneDevicesAsync(RecServerScData rec)
        {
            var deviceList = new List<Device>();
            await Task.Run(() =>
            {
                var deviceFinder = new DeviceFinder(true, false);
                foreach (var path in rec.RecServerPaths)
                {
                    deviceList.AddRange(deviceFinder.FindAll(path, false));
                }
            });
            var states = await DeviceStateService.Instance.GetStatesAsync(deviceList);
            return states.Where(d => !d.IsDisabled).Select(d => d.Device).ToList();
        }

        /// <summary>
        /// Awaits the request started earlier and maps failures onto rec. A WebException with 401
        /// or 403 sets AccessDenied; other protocol errors, non-protocol WebExceptions,
        /// HttpRequestException and other HttpException codes set Unreachable. Each handled path
        /// yields an empty list, and other exception types propagate.
        /// </summary>
        private async Task<List<DeviceCloud>> GetSCDevicesAsync(
            Task<List<DeviceCloud>> scDevices,
            RecServerScData rec
        )
        {
            try
            {
                return await scDevices;
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    if ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Forbidden ||
                        (ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Falls through to the final return, so access-denied also yields an empty
                        // list, but without logging.
                        rec.AccessDenied = true;
                    }
                    else
                    {
                        Log.Error("Couldn't read device info from site", ex);
                        rec.Unreachable = true;
                        return new List<DeviceCloud>();
                    }
                }
                else
                {
                    Log.Error("Couldn't read device info from site", ex);
                    rec.Unreachable = true;
                    return new List<DeviceCloud>();
                }
            }
            catch (HttpRequestException ex)
            {
                Log.Info($"HttpRequestException: {ex.Message}");
                rec.Unreachable = true;
                return new List<DeviceCloud>();
            }
            catch (HttpException ex)
            {
                // Only 401 counts as access denied here, whereas the WebException branch also
                // treats 403 that way.
                if (ex.GetHttpCode() == 401)
                {
                    rec.AccessDenied = true;
                }
                else
                {
                    Log.Error("Couldn't read device info from site", ex);
                    rec.Unreachable = true;
                    return new List<DeviceCloud>();
                }
            }

            return new List<DeviceCloud>();
        }

        private async Task CheckMachinesTimeSyncAsync(RecServerScData recServerScData)
        {
            // Compares local DateTime.Now with the site controller's reported Sctime; Duration
            // makes the difference absolute. Example: Sctime 90 s ahead or behind throws, while 30
            // s passes.
            var recordingServerData = await siteControllerQueries.GetSiteControllerAsync(recServerScData);
            if ((DateTime.Now - recordingServerData.Sctime).Duration() > maxAllowedTimeDifference)
            {
                throw new SitecontrollerIAMException("Check that the time on your computer and on the server running Edge host is correct. ");
            }
        }

        /// <summary>
        /// Pairs the result with the host name so GetRecordingServersDataAsync can write it back
        /// into the dictionary entry for that key.
        /// </summary>
        private async Task<(string, SiteControllerData)> AddRecServerToListAsync(RecServerScData recServerScData, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var siteControllerData = await GetSiteControllerAsync(recServerScData, ct);
            return (recServerScData.HostName, siteControllerData);
        }

        /// <summary>
        /// Rebuilds each device with its first resolved address, mapped to IPv4, as the host, and
        /// sends them all in one AddDevicesAsync call. The list returned is the list that was sent.
        /// </summary>
        private async Task<List<Device>> ResolveDnsAndAddDevicesAsync(AddDevices item, List<Device> devicesToAdd)
        {
            var devicesToAddWithIp = new List<Device>();
            Log.Info($"Online devices to add: {devicesToAdd.Count}");
            foreach (var device in devicesToAdd)
            {
                if (DnsNameHelper.TryGetIpAddressesFromDnsName(device.Host, out var ip))
                {
                    // If resolution succeeds but yields no addresses, ipv4 is null.
                    var ipv4 = ip?.FirstOrDefault()?.MapToIPv4().ToString();
                    var deviceToAdd = new Device(device.Name, device.Id, device.DeviceType, ipv4, string.Empty, device.Model,
                        device.FirmwareVersion, device.SerialNumber, device.UserName, device.Password,
                        device.HttpPort, device.HttpsPort, null, device.RelatedFolders,
                        device.SecurityOptions, null, device.DetailsRequestCallback);

                    devicesToAddWithIp.Add(deviceToAdd);
                }
                else
                {
                    // Devices that cannot be resolved are skipped and logged only at debug level.
                    Log.Debug($"Could not resolve ip for {device.Host}");
                }
            }

            var response = await siteControllerQueries.AddDevicesAsync(item.ScData, devicesToAddWithIp);
            return devicesToAddWithIp;
        }

        /// <summary>
        /// Renames devices one after another. A false result is logged, and only successful renames
        /// are collected in the returned list.
        /// </summary>
        private async Task<List<Device>> RenameSitecontrollerDevicesAsync(AddDevices item, List<Device> devicesWithNewNiceName)
        {
            var devicesRenamedSuccessfully = new List<Device>();
            if (devicesWithNewNiceName.Any())
            {
                foreach (var device in devicesWithNewNiceName)
                {
                    var updateResult = await siteControllerQueries.UpdateDeviceAsync(item.ScData,
                        device.SerialNumber, device.Name);
                    if (updateResult)
                    {
                        devicesRenamedSuccessfully.Add(device);
                    }
                    else
                    {
                        Log.Error($"Failed to rename device {device.SerialNumber}");
                    }
                }
            }

            return devicesRenamedSuccessfully;
        }

        /// <summary>
        /// Returns false only when cancellation is seen, which is checked before each device. An
        /// UnauthorizedAccessFault for one device is logged and the loop continues; other
        /// exceptions propagate.
        /// </summary>
        private async Task<bool> RequestDeviceDetailsAsync(IList<Device> devices, CancellationToken ct)
        {
            foreach (var device in devices)
            {
                if (ct.IsCancellationRequested)
                {
                    Log.Info("RequestDeviceDetailsAsync canceled");
                    return false;
                }
                try
                {
                    await device.RequestDeviceDetailsAsync();
                }
                catch (FaultException<VideoOS.ConfigurationAPI.ConfigurationFaultException.UnauthorizedAccessFault> ex)
                {
                    Log.Error($"Failed to request devices details for {device.Name}: {ex.Message}");
                }
            }

            return true;
        }

        /// <summary>
        /// A WebException is treated as "no site controller on this host" and gives null, which the
        /// merge loop handles through its null-conditional checks.
        /// </summary>
        private async Task<SiteControllerData> GetSiteControllerAsync(RecServerScData recServerScData, CancellationToken ct)
        {
            SiteControllerData returnValue = null;
            try
            {
                returnValue = await siteControllerQueries.GetSiteControllerAsync(recServerScData, ct);
            }
            catch (WebException)
            {
                Log.Info($"No sitecontroller found on {recServerScData.HostName}");
            }

            return returnValue;
        }

        /// <summary>
        /// Fetches all organizations and sites first, then builds the dictionary on the thread
        /// pool, since that step reads management server configuration and resolves DNS.
        /// </summary>
        private async Task<Dictionary<string, RecServerScData>> GetSiteControllerDataFromCloudAsync(CancellationToken ct)
        {
            Dictionary<string, RecServerScData> recServerScDatas = new Dictionary<string, RecServerScData>();
            var organizations = await siteControllerQueries.GetAllOrganizationsAndSitesAsync(ct);
            await Task.Run(() =>
            {
                recServerScDatas = CreateRecServerScDatas(organizations);
            });

            return recServerScDatas;
        }

        /// <summary>
        /// Keys the entries by host name, so recording servers on the same host share one entry and
        /// their paths are appended. Entries whose path is null are skipped. A host with an empty
        /// name or no resolvable IP is logged and gets no entry, so later probing never sees it.
        /// </summary>
        private Dictionary<string, RecServerScData> CreateRecServerScDatas(List<Data.Json.Sites.Organization> organizations)
        {
            var managementServer = new ManagementServer(VideoOS.Platform.EnvironmentManager.Instance.MasterSite);
            var recServerScDatas = new Dictionary<string, RecServerScData>();
            foreach (var recordingServer in managementServer.RecordingServerFolder.RecordingServers)
            {
                if (recordingServer.Path == null)
                {
                    Log.Error("Recording server path is null");
                    continue;
                }
                if (recServerScDatas.ContainsKey(recordingServer.HostName))
                {
                    recServerScDatas[recordingServer.HostName].RecServerPaths.Add(recordingServer.Path);
                    continue;
                }
                RecServerScData recordingServerTile = new RecServerScData
                {
                    Name = recordingServer.DisplayName,
                    HostName = recordingServer.HostName,
                    RecServerPaths = new List<string>() { recordingServer.Path }
                };
                if (!string.IsNullOrEmpty(recordingServer.HostName) &&
                    DnsNameHelper.TryGetIpAddressesFromDnsName(recordingServer.HostName, out var recIpList))
                {
                    // A site matches when any resolved IP of the host equals an IP string in the
                    // site's LocalIPs. The predicate writes organization details onto the tile as
                    // a side effect, so with several matches the last matching site's values stay
                    // while Sites gets the first match.
                    var sites = organizations.SelectMany(org => org.Sites.Sites.Where(site =>
                    {
                        var siteIpPortList = site.LocalIPs.Items.ToList();
                        if (recIpList.Any(recIp => siteIpPortList.Any(ipPort => ipPort.Ip.Equals(recIp.ToString()))))
                        {
                            recordingServerTile.Organization.Id = org.Id;
                            recordingServerTile.Organization.Name = org.Name;
                            recordingServerTile.SiteControllerFound = true;
                            recordingServerTile.HasProvisionedSiteController = true;
                            // The discovery port comes from the first LocalIPs entry, not
                            // necessarily the entry whose IP matched.
                            recordingServerTile.DiscoveryPort = siteIpPortList.FirstOrDefault().Port;
                            recordingServerTile.GraphQLPort = site.ApiPort;
                            return true;
                        }

                        return false;
                    }).ToList()).ToList();
                    // Null when no site matched this host.
                    recordingServerTile.Organization.Sites = sites.FirstOrDefault();

                    recServerScDatas.Add(recordingServer.HostName, recordingServerTile);
                }
                else
                {
                    Log.Info($"Could not get ip for:{recordingServer.HostName}");
                }
            }

            return recServerScDatas;
        }

        private void LogSitecontrollers(Dictionary<string, RecServerScData> recServerScDatas)
        {
            foreach (var recServerScData in recServerScDatas)
            {
                // The access-denied flag is logged only for hosts where no site controller was
                // found.
                if (!recServerScData.Value.SiteControllerFound)
                {
                    Log.Info($"Host:{recServerScData.Value.HostName}, " +
                        $"{$"Provisioned:{recServerScData.Value.HasProvisionedSiteController} "}" +
                        $"{$"Access denied: {recServerScData.Value.AccessDenied}"}");
                }
                else
                {
                    Log.Info($"Sitecontroller found: {recServerScData.Value.HostName}" +
                        $"{$", provisioned: {recServerScData.Value.HasProvisionedSiteController}"}");
                }
            }
        }
    }
}
