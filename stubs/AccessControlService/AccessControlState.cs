// Stand-in for the access-control service: its state, read from a data file (accesscontrol.json): the
// collections (system, door controllers, doors, cardholders, schedules), the event, command and audit
// definitions, what each command does to a door, the devices and door licences of the REST part; and what
// it received (commands, acks, imports) and the tokens it issued. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.Stubs.AccessControlService
{
    public class AccessControlState
    {
        private static readonly Dictionary<string, string> CollectionKeys = new Dictionary<string, string>
        {
            { "mxp/system", "system" }, { "mxp/doorcontrollers", "doorControllers" }, { "mxp/doors", "doors" },
            { "mxp/cardholders", "cardholders" }, { "mxp/schedules", "schedules" }
        };

        private readonly object sync = new object();
        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();

        public AccessControlState(JObject data)
        {
            Data = data;
        }

        public JObject Data { get; }

        /// <summary>The commands received, in order: (command id, element id).</summary>
        public List<(string CommandId, string ElementId)> ReceivedCommands { get; } = new List<(string, string)>();
        public List<int> EventBatchAcks { get; } = new List<int>();
        public List<int> AuditBatchAcks { get; } = new List<int>();
        public int StateAcks { get; set; }

        public static AccessControlState Load(string path)
        {
            return new AccessControlState(JObject.Parse(File.ReadAllText(path)));
        }

        public static string DefaultDataFile => Path.Combine(Path.GetDirectoryName(typeof(AccessControlState).Assembly.Location), "accesscontrol.json");

        /// <summary>The items of a collection by its path ("/mxp/doors" or "mxp/doors"); null for an unknown collection.</summary>
        public List<JObject> GetCollection(string path)
        {
            if (!CollectionKeys.TryGetValue(path.TrimStart('/'), out var key))
            {
                return null;
            }
            lock (sync)
            {
                return (Data[key] as JArray ?? new JArray()).Select(t => (JObject)t.DeepClone()).ToList();
            }
        }

        /// <summary>An import replaces the whole collection.</summary>
        public bool ReplaceCollection(string path, IEnumerable<JToken> items)
        {
            if (!CollectionKeys.TryGetValue(path.TrimStart('/'), out var key))
            {
                return false;
            }
            lock (sync)
            {
                Data[key] = new JArray(items);
            }
            return true;
        }

        /// <summary>
        /// Runs a command on a door: the command must be defined and the door must support it. Its
        /// effect ("commandEffects": states removed and added) changes the door's states; the new
        /// state is returned as a door state event.
        /// </summary>
        public JObject ExecuteCommand(string commandId, string elementId)
        {
            lock (sync)
            {
                ReceivedCommands.Add((commandId, elementId));
                if (!(Data["commands"] ?? new JArray()).Any(c => (string)c["id"] == commandId))
                {
                    throw new ArgumentException("Unknown command " + commandId);
                }
                var door = (Data["doors"] ?? new JArray()).OfType<JObject>().FirstOrDefault(d => (string)d["id"] == elementId)
                    ?? throw new ArgumentException("Unknown door " + elementId);
                if (!(door["supportedCommands"] ?? new JArray()).Any(c => (string)c == commandId))
                {
                    throw new ArgumentException($"Door {elementId} does not support {commandId}");
                }

                var effect = Data["commandEffects"]?[commandId];
                var doorState = door["doorStates"] as JObject ?? new JObject();
                var states = (doorState["states"] ?? new JArray()).Select(s => (string)s).ToList();
                states.RemoveAll(s => (effect?["remove"] ?? new JArray()).Any(r => (string)r == s));
                states.AddRange((effect?["add"] ?? new JArray()).Select(a => (string)a).Where(a => !states.Contains(a)));
                var now = DateTime.UtcNow;
                door["doorStates"] = new JObject { ["states"] = new JArray(states), ["timestamp"] = now };

                return DoorStateEvent(elementId, commandId, states, now);
            }
        }

        public static JObject DoorStateEvent(string doorId, string eventTypeId, IEnumerable<string> states, DateTime timestampUtc)
        {
            return new JObject
            {
                ["id"] = Guid.NewGuid().ToString(),
                ["Event_type"] = eventTypeId,
                ["door"] = doorId,
                ["states"] = new JArray(states),
                ["timeStamp"] = timestampUtc.ToString("o")
            };
        }

        /// <summary>Issues a token for the REST part, valid until the given time.</summary>
        public string IssueToken(string userSid, IEnumerable<string> permissions, DateTime validUntilUtc)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (sync)
            {
                tokens[token] = new Token { UserSid = userSid, Permissions = permissions.ToList(), ValidUntilUtc = validUntilUtc };
            }
            return token;
        }

        public bool IsTokenValid(string token, string permission)
        {
            lock (sync)
            {
                return token != null && tokens.TryGetValue(token, out var t) && t.ValidUntilUtc > DateTime.UtcNow && t.Permissions.Contains(permission);
            }
        }

        public JArray Devices
        {
            get
            {
                lock (sync)
                {
                    return (JArray)(Data["devices"] ?? (Data["devices"] = new JArray()));
                }
            }
        }

        public JObject DoorLicenses
        {
            get
            {
                lock (sync)
                {
                    return (JObject)(Data["doorLicenses"] ?? (Data["doorLicenses"] = new JObject { ["id"] = 1, ["licenseCount"] = 0 }));
                }
            }
        }

        public int DoorCount
        {
            get
            {
                lock (sync)
                {
                    return (Data["doors"] ?? new JArray()).Count();
                }
            }
        }

        /// <summary>
        /// Writes the definition files the service installs beside the event server (mxp_events,
        /// mxp_events_categories, mxp_commands, mxp_audit) into the folder.
        /// </summary>
        public void WriteDefinitions(string folder)
        {
            Directory.CreateDirectory(folder);
            Write(folder, "mxp_events", new JObject { ["events"] = Data["eventTypes"] ?? new JArray() });
            Write(folder, "mxp_events_categories", new JObject { ["categories"] = Data["eventCategories"] ?? new JArray() });
            Write(folder, "mxp_commands", new JObject { ["commands"] = Data["commands"] ?? new JArray() });
            Write(folder, "mxp_audit", new JObject { ["audit"] = Data["audit"] ?? new JArray() });
        }

        private static void Write(string folder, string name, JObject content)
        {
            File.WriteAllText(Path.Combine(folder, name + ".json"), content.ToString(Formatting.Indented));
        }

        private class Token
        {
            public string UserSid;
            public List<string> Permissions;
            public DateTime ValidUntilUtc;
        }
    }
}
