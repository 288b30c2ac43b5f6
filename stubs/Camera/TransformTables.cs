// Stand-in for the network cameras of the site: the transform tables of a multi-sensor camera
// (telvonex-cgi/transform-table.cgi, JSON methods getSupportedVersions, listTables and getTable). A camera has
// them when its site entry's "camera" object lists "transformTables": [ { "id", "description", "table" (Base64) } ];
// its parameter Properties.TransformTable.TransformTable=yes announces them. See the README.
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.Camera
{
    public class TransformTables
    {
        private const string ApiVersion = "1.0";
        private readonly JArray tables;

        public TransformTables(JObject json)
        {
            tables = json?["camera"]?["transformTables"] as JArray;
        }

        /// <summary>The answer to one call; null when the camera has no transform tables.</summary>
        public string Handle(string body)
        {
            if (tables == null)
            {
                return null;
            }
            JObject request;
            try
            {
                request = JObject.Parse(body ?? string.Empty);
            }
            catch (JsonException)
            {
                return Error(null, 4000, "Invalid JSON");
            }
            var method = (string)request["method"];
            if (method != "getSupportedVersions" && (string)request["apiVersion"] != ApiVersion)
            {
                return Error(method, 2100, "API version not supported");
            }
            switch (method)
            {
                case "getSupportedVersions":
                    return Reply(method, new JObject { ["apiVersions"] = new JArray(ApiVersion) });
                case "listTables":
                    return Reply(method, new JObject
                    {
                        ["items"] = new JArray(tables.Select(t => new JObject { ["id"] = t["id"], ["description"] = t["description"] }))
                    });
                case "getTable":
                    var id = (string)request["params"]?["id"];
                    var table = tables.FirstOrDefault(t => (string)t["id"] == id);
                    return table == null
                        ? Error(method, 2101, "Table not found: " + id)
                        : Reply(method, new JObject { ["id"] = table["id"], ["table"] = table["table"] });
                default:
                    return Error(method, 2102, "Method not supported");
            }
        }

        private static string Reply(string method, JObject data)
        {
            return new JObject { ["apiVersion"] = ApiVersion, ["method"] = method, ["data"] = data }.ToString(Formatting.None);
        }

        private static string Error(string method, int code, string message)
        {
            return new JObject { ["apiVersion"] = ApiVersion, ["method"] = method, ["error"] = new JObject { ["code"] = code, ["message"] = message } }.ToString(Formatting.None);
        }
    }
}
