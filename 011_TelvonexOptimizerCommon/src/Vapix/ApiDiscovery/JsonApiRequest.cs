using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.OptimizerCommon.Vapix.ApiDiscovery
{
    /// <summary>
    /// Sends one JSON API request ({"apiVersion", "method", "params"}) to a CGI of the device and
    /// returns the "data" of the answer; an "error" of the answer is thrown as a
    /// JsonResponseException.
    /// </summary>
    [Localizable(false)]
    internal static class JsonApiRequest
    {
        public static async Task<JToken> SendAsync(IDeviceDriver deviceDriver, string path, string apiVersion, string method, object parameters, CancellationToken ct)
        {
            var request = new JObject { ["apiVersion"] = apiVersion, ["method"] = method };
            if (parameters != null)
            {
                request["params"] = JToken.FromObject(parameters);
            }

            string requestData = request.ToString(Formatting.None);
            string response = deviceDriver.Capabilities.HasFlag(DeviceDriverCapability.ContentType)
                ? await deviceDriver.SendPostCommandAsync(path, string.Empty, Encoding.UTF8.GetBytes(requestData), "application/json", ct)
                : await deviceDriver.SendPostCommandAsync(path, requestData, ct);

            JObject answer = string.IsNullOrEmpty(response) ? new JObject() : JObject.Parse(response);
            if (answer["error"] is JObject error)
            {
                throw new JsonResponseException((string)error["message"], (int?)error["code"] ?? 0);
            }

            return answer["data"];
        }
    }
}
