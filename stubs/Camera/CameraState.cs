// Stand-in for the network cameras and speakers of the site: what one device holds (its parameters and
// applications); the CGI paths read and change it. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;

namespace Telvonex.Stubs.Camera
{
    public class CameraState
    {
        private readonly object sync = new object();
        private readonly List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
        private readonly List<Dictionary<string, string>> applications = new List<Dictionary<string, string>>();

        /// <summary>
        /// The device's state: parameters named from the hardware's properties, then the site entry's
        /// "camera": { "parameters": { key: value }, "applications": [ { Name, NiceName, Vendor, Version, Status, License } ] }.
        /// </summary>
        public CameraState(Item hardware, JObject json)
        {
            string Property(string name, string fallback) => hardware.Properties.TryGetValue(name, out var value) ? value : fallback;
            Set("Brand.ProdShortName", Property("Model", "Camera"));
            Set("Brand.ProdNbr", Property("Model", "Camera"));
            Set("Properties.Firmware.Version", Property("FirmwareVersion", "1.0.0"));
            Set("Properties.System.Architecture", Property("Architecture", "armv7hf"));
            Set("Properties.System.SerialNumber", Property("SerialNumber", string.Empty));
            Set("Properties.System.HardwareID", Property("HardwareID", string.Empty));
            Set("Properties.PackageManager.LicenseKeyManagement", "yes");
            Set("Network.HostName", hardware.Name);
            var camera = json?["camera"] as JObject;
            if (camera?["parameters"] is JObject extra)
            {
                foreach (var property in extra.Properties())
                {
                    Set(property.Name, (string)property.Value);
                }
            }
            foreach (var application in camera?["applications"] ?? new JArray())
            {
                applications.Add(((JObject)application).Properties().ToDictionary(p => p.Name, p => (string)p.Value));
            }
        }

        private void Set(string key, string value)
        {
            int index = parameters.FindIndex(p => p.Key == key);
            if (index >= 0)
            {
                parameters[index] = new KeyValuePair<string, string>(key, value);
            }
            else
            {
                parameters.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        private static string Strip(string key) => key.StartsWith("root.", StringComparison.Ordinal) ? key.Substring(5) : key;

        /// <summary>param.cgi: action=list (group=a,b), action=update (key=value...), action=add, action=remove.</summary>
        public string Param(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            lock (sync)
            {
                switch (action)
                {
                    case "list":
                        return ListParameters(query.TryGetValue("group", out var groups) ? groups : null);
                    case "update":
                        foreach (var pair in query.Where(q => q.Key != "action"))
                        {
                            if (!parameters.Any(p => p.Key == Strip(pair.Key)))
                            {
                                return "# Error: Error setting '" + pair.Key + "' to '" + pair.Value + "'!";
                            }
                        }
                        foreach (var pair in query.Where(q => q.Key != "action"))
                        {
                            Set(Strip(pair.Key), pair.Value);
                        }
                        return "OK";
                    case "add":
                        return Add(query);
                    case "remove":
                        var group = Strip(query.TryGetValue("group", out var g) ? g : string.Empty);
                        if (group.Length == 0 || parameters.RemoveAll(p => p.Key == group || p.Key.StartsWith(group + ".", StringComparison.Ordinal)) == 0)
                        {
                            return "# Error: Error -1 removing group '" + group + "'";
                        }
                        return "OK";
                    default:
                        return "# Error: Unknown action '" + action + "'";
                }
            }
        }

        private string ListParameters(string groups)
        {
            var result = new StringBuilder();
            foreach (var group in (groups ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Strip).DefaultIfEmpty(null))
            {
                var matching = parameters.Where(p => group == null || p.Key == group || p.Key.StartsWith(group + ".", StringComparison.Ordinal)).ToList();
                if (matching.Count == 0)
                {
                    result.Append("# Error: Error -1 getting param in group '").Append(group).Append("'\n");
                }
                foreach (var parameter in matching)
                {
                    result.Append("root.").Append(parameter.Key).Append('=').Append(parameter.Value).Append('\n');
                }
            }
            return result.ToString();
        }

        /// <summary>action=add&amp;group=Group&amp;template=...&amp;Group.Param=value: a new group Group.Gn (n the first free number).</summary>
        private string Add(IDictionary<string, string> query)
        {
            var group = Strip(query.TryGetValue("group", out var g) ? g : string.Empty);
            if (group.Length == 0)
            {
                return "# Error: Error -1 adding group ''";
            }
            var prefix = group.Substring(group.LastIndexOf('.') + 1).Substring(0, 1).ToUpperInvariant();
            int number = 0;
            while (parameters.Any(p => p.Key.StartsWith(group + "." + prefix + number + ".", StringComparison.Ordinal)))
            {
                number++;
            }
            var name = prefix + number;
            foreach (var pair in query.Where(q => q.Key != "action" && q.Key != "group" && q.Key != "template"))
            {
                var key = Strip(pair.Key);
                var relative = key.StartsWith(group + ".", StringComparison.Ordinal) ? key.Substring(group.Length + 1) : key;
                Set(group + "." + name + "." + relative, pair.Value);
            }
            return name + " OK";
        }

        /// <summary>applications/list.cgi: the applications as XML.</summary>
        public string ListApplications()
        {
            lock (sync)
            {
                var reply = new XElement("reply", new XAttribute("result", "ok"),
                    applications.Select(a => new XElement("application", a.Select(p => new XAttribute(p.Key, p.Value)))));
                return reply.ToString(SaveOptions.DisableFormatting);
            }
        }

        /// <summary>
        /// packagemanager.cgi (JSON, method getInfo): the applications as packages; an application's
        /// "Generation" in the site (2 when not given) and its status as state active or inactive.
        /// </summary>
        public string PackageManager(string request)
        {
            var method = (string)JObject.Parse(string.IsNullOrEmpty(request) ? "{}" : request)["method"];
            if (method != "getInfo")
            {
                return new JObject { ["apiVersion"] = "1.2", ["error"] = new JObject { ["code"] = 2, ["message"] = "Method not supported: " + method } }.ToString();
            }
            lock (sync)
            {
                var items = new JArray(applications.Select(a => new JObject
                {
                    ["id"] = a.TryGetValue("Name", out var name) ? name : null,
                    ["versionName"] = a.TryGetValue("Version", out var version) ? version : null,
                    ["generation"] = a.TryGetValue("Generation", out var generation) ? int.Parse(generation) : 2,
                    ["state"] = a.TryGetValue("Status", out var status) && status == "Running" ? "active" : "inactive",
                    ["mainPage"] = string.Empty
                }));
                return new JObject { ["apiVersion"] = "1.2", ["method"] = method, ["data"] = new JObject { ["items"] = items } }.ToString();
            }
        }

        /// <summary>Whether the application of that name is installed and running.</summary>
        public bool IsRunning(string name)
        {
            lock (sync)
            {
                return applications.Any(a => a.TryGetValue("Name", out var n) && n == name && a.TryGetValue("Status", out var status) && status == "Running");
            }
        }

        /// <summary>applications/control.cgi: action=start|stop|restart|remove&amp;package=Name.</summary>
        public string ControlApplication(IDictionary<string, string> query)
        {
            query.TryGetValue("action", out var action);
            query.TryGetValue("package", out var package);
            lock (sync)
            {
                var application = applications.FirstOrDefault(a => a.TryGetValue("Name", out var name) && name == package);
                if (application == null)
                {
                    return "Error: 6";
                }
                switch (action)
                {
                    case "start":
                    case "restart":
                        // In this stub, start and restart only set Status to Running, and no
                        // application code runs; a real device launches the installed application.
                        application["Status"] = "Running";
                        return "OK";
                    case "stop":
                        application["Status"] = "Stopped";
                        return "OK";
                    case "remove":
                        // Removing only drops the entry from the list, with no package files to
                        // uninstall, whereas a real device uninstalls the package.
                        applications.Remove(application);
                        return "OK";
                    default:
                        return "Error: 4";
                }
            }
        }
    }
}
