/*
 * Builds the feature list shown for a set of cameras and switches features on or off across all of
 * them. GetInstalledFeaturesAsync asks every device in parallel for its capabilities and feature
 * tree. It then merges the per-device results into one MultiDeviceFeatureState per feature id,
 * adds visible library entries and sorts the list. Enabling or disabling walks the devices whose
 * status differs, calls the device API for each one and records the new status only where the call
 * succeeded. Preinstalled features are toggled as whole groups, while postinstalled ones are
 * edited by rewriting a subgroup of the device's "postinst" group.
 */
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using CameraAssistantExtension.OperatorControls.Services.Library;
using CameraAssistantExtension.OperatorControls.Services.Private;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Telvonex.LoggerRegistryConfig;
using System.Threading.Tasks;
using VideoOS.Platform;
using IDeviceDriver = Telvonex.Osc.Api.IDeviceDriver;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class FeatureService : IFeatureService
    {
        /// <summary>
        /// One API service per FeatureService instance, shared by every request this instance
        /// makes.
        /// </summary>
        private readonly IApiService apiService = new ApiService();

        /// <summary>
        /// Name of the root child group that holds postinstalled features; all other root child
        /// groups are treated as preinstalled features.
        /// </summary>
        [Localizable(false)]
        private static string postinstalledGroupName = "postinst";
        /// <summary>
        /// Subgroup under the postinstalled group that newly enabled postinstalled features are
        /// added to.
        /// </summary>
        [Localizable(false)]
        private static string defaultGroupName = "Optimizer";
        [Localizable(false)]
        private static string defaultLocale = "en-us";

        public async Task<List<MultiDeviceFeatureState>> GetInstalledFeaturesAsync(List<Device> deviceList, CancellationToken ct = default(CancellationToken))
        {
            // The per-device tasks start when Task.WhenAll enumerates them, so devices are queried
            // concurrently; an exception from any device's feature request is not caught here and
            // fails the whole call.
            var taskList = deviceList.Select(device => GetMultiDeviceFeaturesStatesFromDeviceAsync(device, ct));
            var taskResults = await Task.WhenAll(taskList);
            var allFeaturesAndDevices = taskResults.SelectMany(p => p).ToList();

            var allDevices = GetOscDevices(allFeaturesAndDevices);
            // A feature is kept only if all requested devices report it, so one present on 2 of 3
            // devices is dropped unless it is postinstalled.
            var commonFeatures = GetCommonFeatures(allFeaturesAndDevices, deviceList.Count);
            // Uses the distinct devices from the results rather than deviceList, so library
            // statuses are set on the OscDevice objects created above.
            commonFeatures = AddLibraryFeaturesToList(commonFeatures, allDevices);

            return this.SortFeatures(commonFeatures);
        }

        public List<MultiDeviceFeatureState> SortFeatures(List<MultiDeviceFeatureState> featureList)
        {
            // Booleans sort false before true, so the descending first key puts preinstalled
            // groups first; then non-library before library entries, then status, then display
            // name.
            return featureList.OrderByDescending(state => state.Feature is PreinstalledFeatureWrapper)
                              .ThenBy(state => state.InLibrary)
                              .ThenBy(state => state.Status)
                              .ThenBy(state => state.Feature.DisplayName)
                              .ToList();
        }

        public async Task<MultiDeviceFeatureState> EnableFeatureAsync(MultiDeviceFeatureState featureGroupState)
        {
            return await ToggleFeatureAsync(featureGroupState, true);
        }

        public async Task<MultiDeviceFeatureState> DisableFeatureAsync(MultiDeviceFeatureState featureGroupState)
        {
            return await ToggleFeatureAsync(featureGroupState, false);
        }

        [Localizable(false)]
        public async Task<InstallTestResult> TryExecuteFeatureOnDeviceAsync(Feature feature, IDeviceDriver driver)
        {
            var message = string.Empty;
            try
            {
                message = await apiService.ExecuteFeatureAsync(driver, feature);
            }
            catch (Exception e)
            {
                return new InstallTestResult(false, e.Message);
            }

            // A call that returns without throwing still counts as a failure if its reply contains
            // "error" in any letter case.
            var success = !message.ToLowerInvariant().Contains("error");
            return new InstallTestResult(success, message);
        }

        private async Task<List<Tuple<MultiDeviceFeatureState, OscDevice>>> GetMultiDeviceFeaturesStatesFromDeviceAsync(Device device, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            var oscDevice = await GetOscDeviceAsync(device, ct);
            // A placeholder tuple with a null state keeps the device in the results even when it
            // reports no features or unknown capabilities; GetCommonFeatures skips null states and
            // GetOscDevices still collects the device.
            var featureStates = new List<Tuple<MultiDeviceFeatureState, OscDevice>> { new Tuple<MultiDeviceFeatureState, OscDevice>(null, oscDevice) };

            // Features are requested only from devices whose capabilities are known.
            if (oscDevice.Capabilities != OscCapability.Unknown)
            {
                ct.ThrowIfCancellationRequested();
                var deviceFeatures = await GetInstalledFeaturesFromDeviceAsync(device, ct);
                if (deviceFeatures.Any())
                {
                    featureStates = deviceFeatures.Select(f => new Tuple<MultiDeviceFeatureState, OscDevice>(f, oscDevice)).ToList();
                }
            }

            return featureStates;
        }

        private List<OscDevice> GetOscDevices(List<Tuple<MultiDeviceFeatureState, OscDevice>> featuresAndDevices)
        {
            return featuresAndDevices.Select(tuple => tuple.Item2).Distinct().ToList();
        }

        private List<MultiDeviceFeatureState> GetCommonFeatures(List<Tuple<MultiDeviceFeatureState, OscDevice>> featuresAndDevices, int deviceCount)
        {
            return featuresAndDevices.Where(tuple => tuple.Item1 != null)
                                     .GroupBy(tuple => tuple.Item1.Feature.Id)
                                     .Where(@group => @group.Count() == deviceCount || @group.First().Item1.Feature is PostinstalledFeatureWrapper)
                                     .Select(@group =>
                                     {
                                         // The first device's state object becomes the merged
                                         // state, and every device in the group has the status
                                         // from its own state copied into it.
                                         var state = @group.First().Item1;
                                         @group.ToList().ForEach(tuple => state.SetStatus(tuple.Item2, tuple.Item1.Feature.Status));

                                         return state;
                                     })
                                     .ToList();
        }

        private async Task<OscDevice> GetOscDeviceAsync(Device device, CancellationToken ct = default(CancellationToken))
        {
            try
            {
                var driver = GetDeviceDriver(device);
                var capabilities = await apiService.GetCapabilitiesAsync(driver, ct);

                // A device without the Disabling capability is only logged; it is still returned
                // with its real capabilities.
                if (!capabilities.HasFlag(OscCapability.Disabling))
                {
                    Log.Error(device.Name + ": API version doesn't support disabling features.");
                }

                return new OscDevice(device, capabilities);
            }
            catch (Exception ex) when (ex is DeviceDriverException || ex is ApiException || ex is RequestFeaturesException)
            {
                Log.Error("Couldn't get device capabilities for " + device.Name, ex);
            }

            // Reached only after one of the filtered exceptions, giving a device with capability
            // value 0; other exception types propagate.
            return new OscDevice(device, 0);
        }

        private async Task<List<MultiDeviceFeatureState>> GetInstalledFeaturesFromDeviceAsync(Device device, CancellationToken ct = default(CancellationToken))
        {
            var driver = GetDeviceDriver(device);

            // Requests the full tree with levels so that preinstalled groups and the nested
            // postinstalled subgroups can both be read from the root.
            var rootGroup = await apiService.RequestFeaturesAsync(driver, locale: defaultLocale, tree: true, addLevels: true, ct: ct);

            // get devices installed features group
            return GetOscFeaturesFromRootFeatureGroup(rootGroup);
        }

        private async Task<MultiDeviceFeatureState> ToggleFeatureAsync(MultiDeviceFeatureState featureState, bool enable)
        {
            var wantedStatus = enable ? OscFeatureStatus.Enabled : OscFeatureStatus.Disabled;
            var unwantedStatus = !enable ? OscFeatureStatus.Enabled : OscFeatureStatus.Disabled;

            // Only devices in the opposite state are touched, so enabling a feature already
            // enabled everywhere makes no device calls.
            var devices = featureState.GetDevicesWithStatus(unwantedStatus);
            foreach (var device in devices)
            {
                if (featureState.CanToggle(device))
                {
                    var success = await TryToggleFeatureOnDeviceAsync(featureState, device, enable);
                    // A failed device keeps its old status, so the returned state can be mixed
                    // across devices.
                    if (success) { featureState.SetStatus(device, wantedStatus); }
                }
            }

            return featureState;
        }

        private async Task<bool> TryToggleFeatureOnDeviceAsync(MultiDeviceFeatureState featureGroupState, OscDevice device, bool enable)
        {
            // The driver is created outside the try block, so an exception from building it is not
            // caught below.
            var driver = GetDeviceDriver(device.Device);
            try
            {
                // Preinstalled features are whole groups and are enabled or disabled in place on
                // the device.
                if (featureGroupState.Feature is PreinstalledFeatureWrapper preinstalled)
                {
                    if (enable) { await apiService.EnableFeatureGroupAsync(driver, preinstalled.FeatureGroup); }
                    else { await apiService.DisableFeatureGroupAsync(driver, preinstalled.FeatureGroup); }
                    return true;
                }

                if (featureGroupState.Feature is PostinstalledFeatureWrapper postinstalled)
                {
                    if (enable)
                    {
                        var featureGroup = await GetParentFeatureGroupWithAddedFeatureAsync(driver, postinstalled.Feature);
                        await apiService.AddFeatureGroupAsync(driver, featureGroup);
                    }
                    else
                    {
                        // The parent subgroup is fetched with the feature already taken out, then
                        // the subgroup is removed from the device as a whole.
                        var featureGroup = await GetParentFeatureGroupWithRemovedFeatureAsync(driver, postinstalled.Feature);
                        await apiService.RemoveFeatureGroupAsync(driver, featureGroup);

                        // Return feature if group is non empty.
                        if (featureGroup.Features.Any())
                        {
                            // Re-adding the subgroup restores the features that shared it with the
                            // removed one; an emptied subgroup stays removed.
                            await apiService.AddFeatureGroupAsync(driver, featureGroup);
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex) when (ex is DeviceDriverException || ex is ApiException || ex is RequestFeaturesException || ex is FeatureException)
            {
                Log.Error("Couldn't toggle feature on " + device.Device.Name, ex);
            }

            // Also reached when the feature is neither a preinstalled nor a postinstalled wrapper.
            return false;
        }

        private async Task<FeatureGroup> GetParentFeatureGroupWithRemovedFeatureAsync(IDeviceDriver driver, Feature featureToRemove)
        {
            var postinstalled = (await apiService.RequestFeaturesAsync(driver, locale: defaultLocale, tree: true, addLevels: true))?.FeatureGroups?.FirstOrDefault(fg => fg.Name == postinstalledGroupName);

            // Searches only the direct subgroups of the postinstalled group and matches by feature
            // name, taking the first subgroup that contains it.
            var parentGroup = postinstalled?.FeatureGroups?.FirstOrDefault(fg => fg.Features.Any(f => f.Name == featureToRemove.Name));
            var feature = parentGroup?.Features?.FirstOrDefault(f => f.Name == featureToRemove.Name);

            // The thrown FeatureException is one of the types TryToggleFeatureOnDeviceAsync
            // catches, so a missing feature becomes a false result.
            if (feature == null)
            {
                throw new FeatureException("Feature could not be removed");
            }

            // Only the fetched copy of the group changes here; the device changes when the caller
            // sends the group back.
            parentGroup.Features.Remove(feature);

            return parentGroup;
        }

        private async Task<FeatureGroup> GetParentFeatureGroupWithAddedFeatureAsync(IDeviceDriver driver, Feature featureToAdd)
        {
            FeatureGroup parentGroup = null;
            try
            {
                // to avoid it failing if group doesn't exist
                var postinstalled = (await apiService.RequestFeaturesAsync(driver, locale: defaultLocale, tree: true, addLevels: true))?.FeatureGroups?.FirstOrDefault(fg => fg.Name == postinstalledGroupName);
                parentGroup = postinstalled?.FeatureGroups?.FirstOrDefault(fg => fg.Name == defaultGroupName);
            }
            catch (RequestFeaturesException e)
            {
                // This is to avoid an unknown exception thrown by the device since there is not default FeatureGroup
                if (e.ErrorCode != ErrorCode.NoSuchGroup) { throw; }
            }

            // If the device has an "Optimizer" subgroup with features X and Y, the result is that
            // group with X, Y and the new feature; otherwise it is a new group containing just the
            // new feature.
            var defaultGroup = parentGroup ?? new FeatureGroup
            {
                Name = defaultGroupName,
                NiceName = defaultGroupName,
                Features = new List<Feature> { featureToAdd }
            };

            // The whole existing group is returned with the addition, so the caller sends back all
            // of its features.
            if (parentGroup != null) { parentGroup.Features.Add(featureToAdd); }
            return defaultGroup;
        }

        private List<MultiDeviceFeatureState> AddLibraryFeaturesToList(List<MultiDeviceFeatureState> allFeatures, List<OscDevice> deviceList)
        {
            IFeatureLibraryService featureLibraryService = new FeatureLibraryService();
            // Each visible library entry starts as Disabled on every device and is marked as a
            // library entry.
            var visibleLibraryFeatures = featureLibraryService.GetFeatureLibrary().Where(f => f.Visible).Select(f => new MultiDeviceFeatureState(f.Feature) { InLibrary = true }).ToList();
            visibleLibraryFeatures.ForEach(f => f.SetStatus(deviceList, OscFeatureStatus.Disabled));

            foreach (var libraryFeature in visibleLibraryFeatures)
            {
                // Matching uses the feature's Equals rather than the Id used in GetCommonFeatures.
                var existingFeature = allFeatures.FirstOrDefault(f => f.Feature.Equals(libraryFeature.Feature));
                if (existingFeature != null)
                {
                    existingFeature.InLibrary = true;
                    var devicesWithFeature = existingFeature.GetDevicesWithStatus(OscFeatureStatus.Enabled);
                    // With devices A, B and C and an existing feature enabled only on A, B and C
                    // are set to Disabled, so every device gets a status for library features.
                    var devicesWithoutFeature = deviceList.Where(d => !devicesWithFeature.Contains(d)).ToList();
                    existingFeature.SetStatus(devicesWithoutFeature, OscFeatureStatus.Disabled);
                }
                else
                {
                    // Library features that no device reports are appended to the list passed in,
                    // which is mutated and returned.
                    allFeatures.Add(libraryFeature);
                }
            }

            return allFeatures;
        }

        private List<MultiDeviceFeatureState> GetOscFeaturesFromRootFeatureGroup(FeatureGroup rootGroup)
        {
            var oscWrappers = new List<MultiDeviceFeatureState>();

            var preinstalled = GetPreinstalledOscList(rootGroup);
            // GetPreinstalledOscList returns null when the root or its group list is null, which
            // is skipped here.
            if (preinstalled != null) { oscWrappers.AddRange(preinstalled); }

            var postinstalled = rootGroup?.FeatureGroups?.FirstOrDefault(fg => fg.Name == postinstalledGroupName);
            if (postinstalled != null)
            {
                var featureList = GetPostinstalledOscList(postinstalled);
                oscWrappers.AddRange(featureList);
            }

            return oscWrappers;
        }

        private List<MultiDeviceFeatureState> GetPreinstalledOscList(FeatureGroup group)
        {
            // Each root child group other than "postinst" becomes one state wrapping the whole
            // group.
            return group?.FeatureGroups?.Where(fg => fg.Name != postinstalledGroupName)?.Select(fg => new MultiDeviceFeatureState(fg))?.ToList();
        }

        private List<MultiDeviceFeatureState> GetPostinstalledOscList(FeatureGroup @group)
        {
            var result = new List<MultiDeviceFeatureState>();
            // The group's own features come first and its subgroups' features follow, so nesting
            // is flattened depth first into one list.
            if (group.Features.Any())
            {
                result.AddRange(group.Features.Select(f => new MultiDeviceFeatureState(f)));
            }

            foreach (var subgroup in @group.FeatureGroups)
            {
                result.AddRange(GetPostinstalledOscList(subgroup));
            }

            return result;
        }

        private IDeviceDriver GetDeviceDriver(Device device)
        {
            // A new driver is built for each call from the FQID stored in the device's UserData.
            return new OscDeviceDriver(new DriverCommandSender(device.UserData as FQID));
        }
    }
}
