// Stand-in for the network cameras and speakers of the site: the device's own web page (its root path, which the
// device assistant shows), the API discovery (apidiscovery.cgi, getApiList) and the analytics metadata producers
// (analyticsmetadataconfig.cgi: listProducers, getSupportedMetadata, setEnabledProducers). A device has producers
// when its site entry's "camera" object lists them:
//   "metadataProducers": [ { "name", "videochannels": [ { "channel", "enabled" } ], "sampleFrame": [ element names ] } ]
// where the sample frame names what its objects describe (Shape, Class, VehicleInfo, Color, HumanBody,
// LicensePlateInfo, Speed); "apis": [ { "id", "version" } ] adds to the discovered APIs. See the README.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.Camera
{
    /// <summary>
    /// Serves a device's root page, API discovery and analytics-metadata producer calls from a deep
    /// copy of the site entry's camera settings, so producer changes stay in this instance, and
    /// Handle and ProducerStates both take one lock. Bodies that fail to parse as a JSON object
    /// become an empty object, so they carry no method and get error 2002. The metadata path
    /// answers only when producers are configured, and discovery then lists its API too.
    /// setEnabledProducers rejects the whole batch with 2104 if any name is unknown; otherwise it
    /// sets enabled only on listed channels that exist.
    /// </summary>
    public class DeviceAssistantApis
    {
        private static readonly XNamespace Tt = "http://www.onvif.org/ver10/schema";
        private readonly object sync = new object();
        private readonly CameraState state;
        private readonly string name;
        private readonly JArray producers;
        private readonly JArray apis;

        public DeviceAssistantApis(string name, CameraState state, JObject json)
        {
            this.name = name;
            this.state = state;
            producers = json?["camera"]?["metadataProducers"]?.DeepClone() as JArray;
            apis = json?["camera"]?["apis"]?.DeepClone() as JArray ?? new JArray();
        }

        /// <summary>The producers' channels as they are now ("name 1=on 2=off").</summary>
        public IList<string> ProducerStates
        {
            get
            {
                lock (sync)
                {
                    return (producers ?? new JArray()).Select(p => (string)p["name"] + " " + string.Join(" ",
                        (p["videochannels"] ?? new JArray()).Select(c => (int)c["channel"] + "=" + ((bool)c["enabled"] ? "on" : "off")))).ToList();
                }
            }
        }

        /// <summary>The answer to a request on one of these paths; null when the device has no such path.</summary>
        public string Handle(string path, string body)
        {
            lock (sync)
            {
                switch (path)
                {
                    case "":
                        return WebPage();
                    case "telvonex-cgi/apidiscovery.cgi":
                        return ApiDiscovery(Json(body));
                    case "telvonex-cgi/analyticsmetadataconfig.cgi":
                        return producers != null ? MetadataConfig(Json(body)) : null;
                    default:
                        return null;
                }
            }
        }

        private string WebPage()
        {
            var parameters = state.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = "Brand.ProdShortName,Properties.Firmware.Version" });
            return "<html><head><title>" + WebUtility.HtmlEncode(name) + "</title></head><body><h1>" + WebUtility.HtmlEncode(name)
                   + "</h1><pre>" + WebUtility.HtmlEncode(parameters) + "</pre></body></html>";
        }

        private string ApiDiscovery(JObject request)
        {
            if ((string)request["method"] != "getApiList")
            {
                return Reply(request, null, 2002, "Method not supported");
            }
            var list = new JArray(apis.Select(a => a.DeepClone()));
            if (producers != null)
            {
                list.Add(new JObject { ["id"] = "analytics-metadata-config", ["version"] = "1.0", ["name"] = "Analytics Metadata Configuration" });
            }
            return Reply(request, new JObject { ["apiList"] = list });
        }

        private string MetadataConfig(JObject request)
        {
            var parameters = request["params"] as JObject ?? new JObject();
            switch ((string)request["method"])
            {
                case "listProducers":
                    return Reply(request, new JObject
                    {
                        ["producers"] = new JArray(producers.Select(p => new JObject { ["name"] = p["name"], ["videochannels"] = p["videochannels"]?.DeepClone() ?? new JArray() }))
                    });
                case "getSupportedMetadata":
                    var names = (parameters["producers"] as JArray ?? new JArray()).Select(n => (string)n).ToList();
                    return Reply(request, new JObject
                    {
                        ["producers"] = new JArray(producers.Where(p => names.Contains((string)p["name"]))
                            .Select(p => new JObject { ["name"] = p["name"], ["sampleFrameXML"] = SampleFrame(p["sampleFrame"] as JArray) }))
                    });
                case "setEnabledProducers":
                    var changes = parameters["producers"] as JArray ?? new JArray();
                    if (changes.Any(c => !producers.Any(p => (string)p["name"] == (string)c["name"])))
                    {
                        return Reply(request, null, 2104, "Unknown producer");
                    }
                    foreach (var change in changes)
                    {
                        var producer = producers.First(p => (string)p["name"] == (string)change["name"]);
                        foreach (var channel in change["videochannels"] ?? new JArray())
                        {
                            var existing = (producer["videochannels"] ?? new JArray()).FirstOrDefault(c => (int)c["channel"] == (int)channel["channel"]);
                            if (existing != null)
                            {
                                existing["enabled"] = (bool)channel["enabled"];
                            }
                        }
                    }
                    return Reply(request);
                default:
                    return Reply(request, null, 2002, "Method not supported");
            }
        }

        /// <summary>One object whose appearance and behaviour hold the elements named.</summary>
        private static string SampleFrame(JArray elements)
        {
            var names = (elements ?? new JArray()).Select(e => (string)e).ToList();
            var appearance = new XElement(Tt + "Appearance", names.Where(n => n != "Speed").Select(n => new XElement(Tt + n)));
            var behaviour = new XElement(Tt + "Behaviour", names.Where(n => n == "Speed").Select(n => new XElement(Tt + n)));
            var frame = new XElement(Tt + "SampleFrame", new XAttribute(XNamespace.Xmlns + "tt", Tt),
                new XElement(Tt + "Object", new XAttribute("ObjectId", "1"), appearance, behaviour));
            return frame.ToString(SaveOptions.DisableFormatting);
        }

        private static JObject Json(string body)
        {
            try
            {
                return JObject.Parse(body ?? string.Empty);
            }
            catch (JsonReaderException)
            {
                return new JObject();
            }
        }

        private static string Reply(JObject request, JToken data = null, int? errorCode = null, string errorMessage = null)
        {
            var reply = new JObject { ["apiVersion"] = request["apiVersion"] ?? "1.0", ["context"] = request["context"], ["method"] = request["method"] };
            if (errorCode.HasValue)
            {
                reply["error"] = new JObject { ["code"] = errorCode.Value, ["message"] = errorMessage };
            }
            else
            {
                reply["data"] = data ?? new JObject();
            }
            return reply.ToString(Formatting.None);
        }
    }
}
