/*
 * Asks a device's package manager for its installed packages and turns the JSON reply into a list
 * of package descriptions. The device driver given to the constructor decides how the getInfo
 * request body is posted. An empty reply gives an empty list, and a reply with an error object
 * throws.
 */
namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    using Telvonex.OptimizerCommon.Network;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    [Localizable(false)]
    public class PackageManagementService : IPackageManagement
    {
        private IDeviceDriver deviceDriver;

        public PackageManagementService(IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        public async Task<IEnumerable<PackageInfo>> ListAsync(CancellationToken ct = default)
        {
            List<PackageInfo> packageInfo = new List<PackageInfo>();

            var requestData = "{\"apiVersion\" : \"1.2\",\"method\" : \"getInfo\"}";

            string response;

            // When the driver supports a content type, the JSON goes as UTF-8 bytes labelled
            // application/json; otherwise the string itself is passed as the request data.
            if (deviceDriver.Capabilities.HasFlag(DeviceDriverCapability.ContentType))
            {
                response = await deviceDriver.SendPostCommandAsync("telvonex-cgi/packagemanager.cgi", string.Empty,
                    Encoding.UTF8.GetBytes(requestData), "application/json", ct);
            }
            else
            {
                response = await deviceDriver.SendPostCommandAsync("telvonex-cgi/packagemanager.cgi", requestData, ct);
            }

            if (string.IsNullOrEmpty(response))
            {
                return new List<PackageInfo>();
            }

            dynamic responseObj = JsonConvert.DeserializeObject(response);

            // An error object is checked before any data, so it is raised with its message and
            // code even if items are also present.
            if (responseObj.error != null)
            {
                throw new JsonResponseException((string)responseObj.error.message, (int)responseObj.error.code);
            }

            // A reply with no data or no items gives an empty list rather than an error.
            if (responseObj.data?.items != null)
            {
                foreach (var p in responseObj.data.items)
                {
                    // Each item becomes one entry, with its fields read by their JSON names.
                    packageInfo.Add(new PackageInfo
                    {
                        Id = (string)p["id"],
                        VersionName = (string)p["versionName"],
                        Generation = (int)p["generation"],
                        State = (State)p["state"],
                        MainPage = (string)p["mainPage"]
                    });
                }
            }

            return packageInfo;
        }
    }
}
