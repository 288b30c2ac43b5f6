// Stand-in for the network cameras and speakers of the site: the device functions the event-server actions call
// (on-screen controls, media clips, radar, virtual inputs and door-station keys, PTZ, optics, ClearView, siren). A
// device offers a function when its site entry's "camera" object describes it:
//   "onScreenControls": { locale: feature group }, "radar": { "enabled": false }, "ptz": [ info lines ],
//   "optics": [ capabilities ], "sirenProfiles": [ { "name", "description" } ], "doorStation": true;
// media clips (played, uploaded, removed), OpticsSetup and ClearView come from the device's parameters, the values a
// parameter takes (e.g. a speaker's AudioSource.A0.OutputGain) from "parameterDefinitions". What the device did is kept in
// Performed. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.Camera
{
    public class DeviceApis
    {
        private readonly object sync = new object();
        private readonly CameraState state;
        private readonly JObject camera;
        private readonly List<string> performed = new List<string>();

        public DeviceApis(CameraState state, JObject json)
        {
            this.state = state;
            camera = json?["camera"]?.DeepClone() as JObject ?? new JObject();
        }

        /// <summary>What the device did, in order ("radar enabled=true", "mediaclip play 1 Chime", ...).</summary>
        public IReadOnlyList<string> Performed
        {
            get
            {
                lock (sync)
                {
                    return performed.ToList();
                }
            }
        }

        /// <summary>The answer to a request on one of these paths; null when the device has no such path.</summary>
        public string Handle(string path, IDictionary<string, string> query, string body)
        {
            lock (sync)
            {
                switch (path)
                {
                    case "local/telvonex-onscreencontrols/onscreencontrols.cgi":
                        return camera["onScreenControls"] is JObject features ? OnScreenControls(features, Json(body)) : null;
                    case "telvonex-cgi/mediaclip.cgi":
                        return MediaClip(query);
                    case "telvonex-cgi/radar/control.cgi":
                        return camera["radar"] is JObject radar ? Radar(radar, Json(body)) : null;
                    case "telvonex-cgi/io/virtualinput.cgi":
                        return VirtualInput(query);
                    case "vapix/axdsapi":
                        return camera.Value<bool?>("doorStation") == true ? DoorStation(query) : null;
                    case "telvonex-cgi/com/ptz.cgi":
                        return camera["ptz"] is JArray ptz ? Ptz(ptz, query) : null;
                    case "telvonex-cgi/opticscontrol.cgi":
                        return camera["optics"] is JArray optics ? OpticsControl(optics, Json(body)) : null;
                    case "telvonex-cgi/opticssetup.cgi":
                        return OpticsSetup(query);
                    case "telvonex-cgi/clearviewcontrol.cgi":
                        return ClearView(Json(body));
                    case "telvonex-cgi/siren.cgi":
                        return camera["sirenProfiles"] is JArray profiles ? Siren(profiles, Json(body)) : null;
                    default:
                        return null;
                }
            }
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
            var reply = new JObject
            {
                ["apiVersion"] = request["apiVersion"] ?? "1.0",
                ["context"] = request["context"],
                ["method"] = request["method"]
            };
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

        private bool ParameterIs(string key, string value)
        {
            return state.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = key }).Trim() == "root." + key + "=" + value;
        }

        /// <summary>
        /// getSupportedVersions, getAllFeatures (every locale; disabled groups only with showDisabled), features (one
        /// locale), enableFeature/disableFeature (a group's status), addFeatures/removeFeatures (groups under the
        /// locale's "postinst" group).
        /// </summary>
        private string OnScreenControls(JObject features, JObject request)
        {
            var parameters = request["params"] as JObject ?? new JObject();
            switch ((string)request["method"])
            {
                case "getSupportedVersions":
                    return Reply(request, new JObject { ["apiVersions"] = new JArray("1.0", "1.1", "1.3") });
                case "getAllFeatures":
                    var all = (JObject)features.DeepClone();
                    if (parameters.Value<bool?>("showDisabled") != true)
                    {
                        all.Properties().SelectMany(locale => OnScreenControlGroups.Groups(locale.Value)).Where(g => (string)g["status"] == "disabled").ToList().ForEach(g => g.Remove());
                    }
                    return Reply(request, all);
                case "enableFeature":
                case "disableFeature":
                    var groups = features.Properties().SelectMany(locale => OnScreenControlGroups.Groups(locale.Value)).Where(g => (string)g["name"] == (string)parameters["name"]).ToList();
                    if (groups.Count == 0)
                    {
                        return Reply(request, null, 3, "No such group: " + parameters["name"]);
                    }
                    var status = (string)request["method"] == "enableFeature" ? "enabled" : "disabled";
                    groups.ForEach(g => g["status"] = status);
                    // The stub only rewrites the group's status in its own copy of the site's
                    // "onScreenControls" and records the call, whereas a real device changes what
                    // it shows on screen.
                    performed.Add("osc " + status + " " + parameters["name"]);
                    return Reply(request);
                case "addFeatures":
                    var added = parameters["featureDescription"] as JObject;
                    if (added == null || string.IsNullOrEmpty((string)added["name"]))
                    {
                        return Reply(request, null, 0, "Invalid feature description");
                    }
                    var postinst = (JArray)OnScreenControlGroups.PostInstalled(features, (string)parameters["locale"] ?? "en-us", true)["featureGroups"];
                    postinst.Where(g => (string)g["name"] == (string)added["name"]).ToList().ForEach(g => g.Remove());
                    postinst.Add(added.DeepClone());
                    performed.Add("osc add " + added["name"]);
                    return Reply(request);
                case "removeFeatures":
                    var removed = (OnScreenControlGroups.PostInstalled(features, (string)parameters["locale"] ?? "en-us", false)?["featureGroups"] as JArray)?
                        .Where(g => (string)g["name"] == (string)parameters["name"]).ToList();
                    if (removed == null || removed.Count == 0)
                    {
                        return Reply(request, null, 3, "No such group: " + parameters["name"]);
                    }
                    removed.ForEach(g => g.Remove());
                    performed.Add("osc remove " + parameters["name"]);
                    return Reply(request);
                case "features":
                    var locale = (string)request["params"]?["locale"];
                    return features[locale ?? string.Empty] is JObject group
                        ? Reply(request, new JObject { ["featureDescription"] = group })
                        : Reply(request, null, 2, "The given locale is not supported.");
                default:
                    return Reply(request, null, 0, "Unknown method");
            }
        }

        /// <summary>
        /// action=play&amp;clip=n plays the clip the MediaClip.Mn parameters describe; action=remove&amp;clip=n removes it;
        /// action=upload&amp;media=audio&amp;name=x stores the posted clip as a new MediaClip.Mn (refused when the device's
        /// "camera": { "mediaClipSlots": n } clips are already there).
        /// </summary>
        private string MediaClip(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            query.TryGetValue("clip", out var clip);
            if (action == "upload")
            {
                query.TryGetValue("name", out var newName);
                var clips = state.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = "MediaClip" });
                int count = clips.Split('\n').Count(l => l.StartsWith("root.MediaClip.M", StringComparison.Ordinal) && l.Contains(".Name="));
                if (string.IsNullOrEmpty(newName) || count >= (camera.Value<int?>("mediaClipSlots") ?? int.MaxValue))
                {
                    return "Error: no space left for clip " + newName;
                }
                var added = state.Param(new Dictionary<string, string>
                {
                    ["action"] = "add", ["group"] = "MediaClip", ["MediaClip.Name"] = newName, ["MediaClip.Location"] = "/etc/audioclips/" + newName + ".au", ["MediaClip.Type"] = "audio"
                });
                // The posted audio is never read, because MediaClip gets only the query and not
                // the body. The stub adds the MediaClip parameters and records the upload, whereas
                // a real device stores the uploaded file.
                performed.Add("mediaclip upload " + newName);
                return added;
            }
            var name = state.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = "MediaClip.M" + clip + ".Name" });
            if ((action != "play" && action != "remove") || !name.StartsWith("root.", StringComparison.Ordinal))
            {
                return "Error: clip " + clip + " not found";
            }
            if (action == "remove")
            {
                state.Param(new Dictionary<string, string> { ["action"] = "remove", ["group"] = "MediaClip.M" + clip });
            }
            // Playing is only recorded here, and no sound is produced, unlike a real device, which
            // plays the clip.
            performed.Add("mediaclip " + action + " " + clip + " " + name.Substring(name.IndexOf('=') + 1).Trim());
            return "OK";
        }

        /// <summary>
        /// param.cgi action=listdefinitions&amp;group=root.Key: the parameter's current value and the values it takes, from
        /// the site entry's "camera": { "parameterDefinitions": { Key: [ values ] } }; null when the device has none.
        /// </summary>
        public string ParameterDefinitions(IDictionary<string, string> query)
        {
            query.TryGetValue("group", out var group);
            var key = (group ?? string.Empty).StartsWith("root.", StringComparison.Ordinal) ? group.Substring(5) : group ?? string.Empty;
            if (!(camera["parameterDefinitions"]?[key] is JArray values))
            {
                return null;
            }
            var current = state.Param(new Dictionary<string, string> { ["action"] = "list", ["group"] = key }).Trim();
            XNamespace ns = "http://www.telvonex.com/ParameterDefinitionsSchema";
            var definitions = new XElement(ns + "parameterDefinitions",
                new XElement(ns + "group", new XAttribute("name", "root"),
                    new XElement(ns + "parameter", new XAttribute("name", key), new XAttribute("value", current.Substring(current.IndexOf('=') + 1)),
                        new XElement(ns + "type", new XElement(ns + "enum", values.Select(v => new XElement(ns + "entry", new XAttribute("value", (string)v))))))));
            return definitions.ToString();
        }

        /// <summary>setEnabled { enabled } and getEnabled.</summary>
        private string Radar(JObject radar, JObject request)
        {
            switch ((string)request["method"])
            {
                case "setEnabled":
                    var enabled = request["params"]?["enabled"];
                    if (enabled?.Type != JTokenType.Boolean)
                    {
                        return Reply(request, null, 2100, "Invalid parameter: enabled");
                    }
                    // The stub only keeps the flag in its copy of "radar" and records it; no radar
                    // is switched on or off.
                    radar["enabled"] = (bool)enabled;
                    performed.Add("radar enabled=" + ((bool)enabled ? "true" : "false"));
                    return Reply(request);
                case "getEnabled":
                    return Reply(request, new JObject { ["enabled"] = radar.Value<bool?>("enabled") ?? false });
                default:
                    return Reply(request, null, 2002, "Method not supported");
            }
        }

        /// <summary>action=n:/ (activate), n:\ (deactivate) or n:/ms\ (activate for ms milliseconds).</summary>
        private string VirtualInput(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            var match = Regex.Match(action ?? string.Empty, @"^(\d+):([/\\])(?:(\d+)\\)?$");
            if (!match.Success)
            {
                return "# Error: invalid action '" + action + "'";
            }
            // The stub only records the input change; no input actually changes state. For a timed
            // pulse, nothing switches back after the milliseconds pass.
            performed.Add("virtualinput " + match.Groups[1].Value + " " + (match.Groups[2].Value == "/" ? "activate" : "deactivate")
                          + (match.Groups[3].Success ? " for " + match.Groups[3].Value + " ms" : string.Empty));
            return "OK";
        }

        /// <summary>action=InjectKeySequence&amp;KeySequence=... presses the keys of the door station.</summary>
        private string DoorStation(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            if (action != "InjectKeySequence" || !query.TryGetValue("KeySequence", out var keys))
            {
                return "Error: unknown action '" + action + "'";
            }
            // The keys are only recorded, and no door-station function reacts to them here.
            performed.Add("keys " + keys);
            return "OK";
        }

        /// <summary>info=1 lists the PTZ commands ("ptz" lines); a command is taken when a line names it.</summary>
        private string Ptz(JArray ptz, IDictionary<string, string> query)
        {
            var lines = ptz.Select(l => (string)l).ToList();
            if (query.TryGetValue("info", out var info) && info == "1")
            {
                return string.Join("\n", lines) + "\n";
            }
            var command = query.FirstOrDefault();
            if (command.Key == null || !lines.Any(l => l.StartsWith(command.Key + "=", StringComparison.Ordinal) || l == command.Key))
            {
                return "Error: unsupported PTZ command";
            }
            // The command is only recorded, and the view does not move. Its value is not checked
            // against the "ptz" lines; only its name is.
            performed.Add("ptz " + command.Key + "=" + command.Value);
            return "OK";
        }

        /// <summary>getCapabilities and performAutofocus of optics 0.</summary>
        private string OpticsControl(JArray capabilities, JObject request)
        {
            switch ((string)request["method"])
            {
                case "getCapabilities":
                    return Reply(request, new JObject { ["optics"] = new JArray(new JObject { ["opticsId"] = "0", ["capabilities"] = capabilities }) });
                case "performAutofocus":
                    if (!capabilities.Any(c => ((string)c).StartsWith("calibrateFocus", StringComparison.Ordinal)))
                    {
                        return Reply(request, null, 2003, "Autofocus not supported");
                    }
                    var optics = request["params"]?["optics"]?.Select(o => (string)o["opticsId"]).ToList() ?? new List<string>();
                    // The autofocus is only recorded, and no lens moves, unlike a real device,
                    // which focuses the optics.
                    performed.Add("optics performAutofocus " + string.Join(",", optics));
                    return Reply(request);
                default:
                    return Reply(request, null, 2002, "Method not supported");
            }
        }

        /// <summary>autofocus=perform&amp;source=n, where the OpticsSetup parameters say the lens can focus.</summary>
        private string OpticsSetup(IDictionary<string, string> query)
        {
            if (!ParameterIs("Properties.ImageSource.OpticsSetup.Focus", "yes") && !ParameterIs("Properties.ImageSource.OpticsSetup.ElectroFocus", "yes"))
            {
                return null;
            }
            query.TryGetValue("autofocus", out var autofocus);
            query.TryGetValue("source", out var source);
            if (autofocus != "perform")
            {
                return "Error: unknown request";
            }
            // The focus run is only recorded for the given source; the stub has no lens to drive.
            performed.Add("opticssetup autofocus source " + source);
            return "OK";
        }

        /// <summary>start { id }, where Properties.ClearView.ClearView is yes.</summary>
        private string ClearView(JObject request)
        {
            if (!ParameterIs("Properties.ClearView.ClearView", "yes"))
            {
                return null;
            }
            if ((string)request["method"] != "start")
            {
                return Reply(request, null, 2002, "Method not supported");
            }
            // ClearView is only recorded as started, and nothing is cleaned on the device as a
            // real one would.
            performed.Add("clearview start " + request["params"]?["id"]);
            return Reply(request);
        }

        /// <summary>getSupportedVersions, listProfiles, start { name }, stop { name }.</summary>
        private string Siren(JArray profiles, JObject request)
        {
            var method = (string)request["method"];
            switch (method)
            {
                case "getSupportedVersions":
                    return Reply(request, new JObject { ["apiVersions"] = new JArray("1.0") });
                case "listProfiles":
                    return Reply(request, new JObject { ["profiles"] = profiles });
                case "start":
                case "stop":
                    var name = (string)request["params"]?["name"];
                    if (!profiles.Any(p => (string)p["name"] == name))
                    {
                        return Reply(request, null, 2104, "Profile not found: " + name);
                    }
                    // Starting or stopping a profile is only recorded, and no siren sounds, unlike
                    // a real device.
                    performed.Add("siren " + method + " " + name);
                    return Reply(request);
                default:
                    return Reply(request, null, 2002, "Method not supported");
            }
        }
    }
}
