/*
 * Sends one getApiList request to the device and answers whether a given API id is listed in a
 * version inside an optional inclusive range. Versions are compared as System.Version after ".0"
 * is appended to a version with a single number.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.ApiDiscovery
{
    /// <summary>
    /// Asks the device's API discovery (getApiList) which APIs it has, in which versions.
    /// </summary>
    [Localizable(false)]
    public class ApiDiscoveryService : IApiDiscoveryService
    {
        public ApiDiscoveryService(IDeviceDriver deviceDriver)
        {
            DeviceDriver = deviceDriver;
        }

        public IDeviceDriver DeviceDriver { get; }

        public async Task<bool> GetApiSupportAsync(string apiId, string minVersion = null, string maxVersion = null, CancellationToken ct = default)
        {
            JToken data = await JsonApiRequest.SendAsync(DeviceDriver, "telvonex-cgi/apidiscovery.cgi", "1.0", "getApiList", null, ct);
            // A missing apiList counts as empty and gives false; one matching entry is enough, so
            // when an id is listed in several versions, one of them in range makes it pass.
            return (data?["apiList"] ?? new JArray()).Any(api =>
                (string)api["id"] == apiId && IsInRange((string)api["version"], minVersion, maxVersion));
        }

        private static bool IsInRange(string version, string minVersion, string maxVersion)
        {
            // A missing or unparsable version only passes when no bound was asked for. For
            // example, version "2" with minVersion "1.5" becomes 2.0 >= 1.5, which is true.
            if (!Version.TryParse(Normalize(version), out Version actual))
            {
                return minVersion == null && maxVersion == null;
            }

            // The bounds go through Version.Parse, so a malformed minVersion or maxVersion throws
            // instead of giving false.
            return (minVersion == null || actual >= Version.Parse(Normalize(minVersion))) &&
                   (maxVersion == null || actual <= Version.Parse(Normalize(maxVersion)));
        }

        /// <summary>
        /// "1" becomes "1.0", so that a one-number version can be compared.
        /// </summary>
        private static string Normalize(string version) => version != null && !version.Contains(".") ? version + ".0" : version;
    }
}
