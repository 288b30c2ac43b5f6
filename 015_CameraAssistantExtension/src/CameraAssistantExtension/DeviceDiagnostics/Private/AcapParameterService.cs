/*
 * Lists the applications installed on a device and attaches each one to the given property
 * collection as an "ACAP Info" child collection. FetchAsync always reads the application list API.
 * It adds the package manager listing only when an earlier step has marked the collection with
 * PackageManager "yes". The two CreateCameraApplicationInfo overloads turn both sources into
 * AcapInfo records, which are then copied field by field into the child collections.
 */
namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Linq;
    using Telvonex.OptimizerCommon;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Util;
    using Telvonex.OptimizerCommon.Vapix;
    using Telvonex.OptimizerCommon.Vapix.Applications;
    using Telvonex.OptimizerCommon.Vapix.PackageManagement;
    using Telvonex.OptimizerCommon.Network;

    /// <summary>
    /// A service for retrieving state for device diagnostics.
    /// </summary>
    [Localizable(false)]
    internal class AcapParameterService : IParameterService
    {
        public async Task<PropertyCollection> FetchAsync(IDeviceDriver deviceDriver, PropertyCollection propertyCollection)
        {
            // The application list API is always queried; its failures are not caught here and
            // reach FetchPropertiesAsync.
            var acapInfoList = await GetInfoFromListApiAsync(deviceDriver);

            // The flag is read from the collection, so a service run earlier in the same fetch
            // must already have set it; without it only the list API results are used.
            if (IsPackageManagerSupport(propertyCollection))
            {
                var packageManagerAcapList = await GetInfoFromPackageManagerAsync(deviceDriver);
                // Only generation 3 packages are appended after the list API entries; if packages
                // of generation 2 and 3 come back together, only the generation 3 one is kept.
                acapInfoList = acapInfoList.Concat(packageManagerAcapList.Where(a => a.Generation == "3"));
            }

            if (acapInfoList.Count() > 0)
            {
                foreach (AcapInfo acapInfo in acapInfoList)
                {
                    PropertyCollection acapProperties = new PropertyCollection("ACAP Info");
                    
                    // Every public AcapInfo property becomes an entry named after it, and null
                    // values are passed as null; CreateAcapInstallState reads the AcapNumber and
                    // AcapVersion keys, so renaming those properties breaks it.
                    foreach (PropertyInfo property in typeof(AcapInfo).GetProperties())
                    {
                        var value = property.GetValue(acapInfo, null)?.ToString();
                        acapProperties.AddProperty(property.Name, value);
                    }
                    propertyCollection.Collections.Add(acapProperties);
                }
            }
            return propertyCollection;
        }

        private bool IsPackageManagerSupport(PropertyCollection deviceProperties)
        {
            // The match is case-sensitive, so a missing key or a value such as "Yes" gives false.
            return deviceProperties.TryGetValue("PackageManager", out string? value) && value == "yes";
        }

        private async Task<IEnumerable<AcapInfo>> GetInfoFromPackageManagerAsync(IDeviceDriver deviceDriver)
        {
            var appInfoList = new List<AcapInfo>();
            try
            {
                var packageManagementService = new PackageManagementService(deviceDriver);
                var packageList = await packageManagementService.ListAsync();
                foreach (var packageInfo in packageList)
                {
                    appInfoList.Add(CreateCameraApplicationInfo(packageInfo));
                }
            }
            catch (JsonResponseException ex)
            {
                // On this content-type error with a driver lacking direct access, the driver is
                // cast to DriverCommandSender for its FQID and a plain DeviceDriver is built for
                // it with the same logging flag. The whole listing is then retried, and the
                // retry's result is returned.
                if (ex.Message == "Failed to read the content-type from the HTTP request" &&
                    !deviceDriver.Capabilities.HasFlag(DeviceDriverCapability.DirectAccess))
                {
                    // Invalid driver command map, make a new one without an online test.
                    var fqid = ((DriverCommandSender)deviceDriver).Fqid;
                    bool logging = deviceDriver.LoggingEnabled;
                    deviceDriver = new DeviceDriver(NetworkDeviceFactory.Create(fqid));
                    deviceDriver.LoggingEnabled = logging;

                    // Try again.
                    return await GetInfoFromPackageManagerAsync(deviceDriver);
                }
                else
                {
                    // Other JSON errors are reported unless their code is 8; in every caught case
                    // the list built so far, possibly empty, is returned.
                    if (ex.ErrorCode != 8) // Page not found
                    {
                        Tracker.Instance.TrackError("Package Manager Error", ex);
                    }
                }
            }
            return appInfoList;
        }

        private async Task<IEnumerable<AcapInfo>> GetInfoFromListApiAsync(IDeviceDriver deviceDriver)
        {
            var appInfoList = new List<AcapInfo>();
            var applicationManagementService = new ApplicationManagementService(deviceDriver);
            var applicationList = await applicationManagementService.ListAsync();
            foreach (var cameraApplication in applicationList)
            {
                appInfoList.Add(CreateCameraApplicationInfo(cameraApplication));
            }
            return appInfoList;
        }

        /// <summary>
        /// The device's ApplicationID becomes AcapNumber, which CreateAcapInstallState parses and
        /// keeps only when it is above 0.
        /// </summary>
        private AcapInfo CreateCameraApplicationInfo(ApplicationInfo applicationInfo)
        {
            // Always 2 eftersom det är 2 api:et
            var appInfo = new AcapInfo()
            {
                AcapId = applicationInfo.Name,
                AcapNumber = applicationInfo.ApplicationID,
                AcapVersion = applicationInfo.Version,
                Generation = "2",
                Status = applicationInfo.Status.ToString()
            };
            return appInfo;
        }

        /// <summary>
        /// AcapNumber is "0", and CreateAcapInstallState keeps only numbers above 0, so package
        /// manager entries never reach the stored install states; Active maps to Running and any
        /// other state to Stopped.
        /// </summary>
        private AcapInfo CreateCameraApplicationInfo(PackageInfo packageInfo)
        {
            var appInfo = new AcapInfo()
            {
                AcapId = packageInfo.Id,
                AcapNumber = "0", // We are not yet interested in "AcapNumber"
                AcapVersion = packageInfo.VersionName,
                Generation = packageInfo.Generation.ToString(),
                Status = packageInfo.State == Telvonex.OptimizerCommon.Vapix.PackageManagement.State.Active ? "Running" : "Stopped"
            };
            return appInfo;
        }
    }
}
