/*
 * Each public call builds a request with the fixed API version and a method name, posts it through
 * the given device driver and reads the reply's "data" token. SendRequestAsync turns an unparsable
 * reply, or one with an "error" object, into a SirenApiException. The two request methods let that
 * exception through and turn missing data into an empty list, while ExecuteProfileAsync catches
 * it, logs it and returns false. The service keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    /// <summary>
    /// The device's siren and light API: JSON requests posted to one CGI path through the device
    /// driver, answered with "data" or with "error".
    /// </summary>
    [Localizable(false)]
    public class SirenApiService : ISirenApiService
    {
        private const string SirenCgiPath = "telvonex-cgi/siren.cgi";
        private const string ApiVersion = "1.0";

        public async Task<List<string>> RequestVersionAsync(IDeviceDriver deviceDriver, CancellationToken ct = default)
        {
            var data = await SendRequestAsync(deviceDriver, "getSupportedVersions", null, ct);

            // A reply without data or without "apiVersions" gives an empty list, not null.
            return data?["apiVersions"]?.ToObject<List<string>>() ?? new List<string>();
        }

        public async Task<List<Profile>> RequestProfilesAsync(IDeviceDriver deviceDriver, CancellationToken ct = default)
        {
            var data = await SendRequestAsync(deviceDriver, "listProfiles", null, ct);

            return data?["profiles"]?.ToObject<List<Profile>>() ?? new List<Profile>();
        }

        /// <summary>
        /// Starts or stops the profile; true when the device accepted the request.
        /// </summary>
        public async Task<bool> ExecuteProfileAsync(IDeviceDriver deviceDriver, Profile profile, SirenMethod method, CancellationToken ct = default)
        {
            // Any SirenMethod other than Start sends "stop".
            string apiMethod = method == SirenMethod.Start ? "start" : "stop";

            try
            {
                // Only the profile's name is sent as a parameter, and the returned data is
                // ignored.
                await SendRequestAsync(deviceDriver, apiMethod, new JObject { ["name"] = profile.Name }, ct);
                return true;
            }
            catch (SirenApiException ex)
            {
                // Only SirenApiException is caught here; other exceptions, such as those thrown by
                // the driver call, reach the caller.
                Log.Error($"Siren profile '{profile.Name}' could not {apiMethod}: {ex.Message}");
                return false;
            }
        }

        private async Task<JToken> SendRequestAsync(IDeviceDriver deviceDriver, string method, JObject parameters, CancellationToken ct)
        {
            var request = new JObject
            {
                ["apiVersion"] = ApiVersion,
                ["method"] = method
            };

            // A request without parameters leaves out "params" rather than sending null.
            if (parameters != null)
            {
                request["params"] = parameters;
            }

            // For example, listProfiles posts {"apiVersion":"1.0","method":"listProfiles"} as one
            // compact line.
            string response = await deviceDriver.SendPostCommandAsync(SirenCgiPath, request.ToString(Formatting.None), ct);

            JObject json;
            try
            {
                // A reply that is not a JSON object, including an empty one, becomes a
                // SirenApiException that names the method.
                json = JObject.Parse(response);
            }
            catch (JsonReaderException ex)
            {
                throw new SirenApiException($"Invalid response to '{method}': {ex.Message}");
            }

            // The error is checked before the data, so a reply with both counts as a failure; an
            // "error" value that is not an object is ignored.
            if (json["error"] is JObject error)
            {
                // For example, code 2 with message "Unknown profile" gives the message "2: Unknown
                // profile".
                throw new SirenApiException($"{error["code"]}: {error["message"]}");
            }

            // Null when the reply has no "data" key, which the callers handle with
            // null-conditional access.
            return json["data"];
        }
    }
}
