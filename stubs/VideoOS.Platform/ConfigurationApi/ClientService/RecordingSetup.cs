// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; the recording set-up part of the configuration API stand-in.
// The site file keeps the recording servers' storages ("storages": id, recordingServer, name, description, diskPath,
// retainMinutes, maxSize, isDefault, signing; a server without one gets its default storage), the time profiles
// ("timeProfiles" with "recurringAppointments"), the rules ("rules": id and the rule's properties) and, in a device's
// entry, its driver streams ("streams") and the streams it uses ("streamUsages"). The methods that add and change them
// work in two rounds: the first call gives the method's form (InvokeInfo), a filled form validated again comes back
// refreshed (AddRule opens its fields step by step), the filled form invoked runs the method and gives its State.
// Changes go to this process's site. See the README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace VideoOS.ConfigurationApi.ClientService
{
    internal static class RecordingSetup
    {
        public const string FormType = "InvokeInfo";

        private static readonly string[] StorageFields = { "Name", "Description", "DiskPath", "RetainMinutes", "MaxSize", "Signing" };

        private static readonly string[] AppointmentFields =
        {
            "Subject", "RecurrenceOccurrenceStartTime", "RecurrenceOccurrenceDuration", "RecurrencePatternFrequency",
            "RecurrencePatternInterval", "RecurrencePatternDaysOfWeek", "RecurrencePatternDayOfMonth", "RecurrencePatternMonthOfYear",
            "RecurrencePatternOccurrenceOfDayInMonth", "RecurrencePatternType", "RecurrenceRangeStartDate", "RecurrenceRangeEndDate",
            "RecurrenceRangeLimit", "RecurrenceRangeMaxOccurrences"
        };

        private static readonly string[] VideoStreamKeys = { "FPS", "Resolution", "Codec", "Compression", "ControlMode", "MaxGOPSize", "ZGopMode", "ZFpsMode", "ZStrength" };
        private static readonly string[] Resolutions = { "3840x2160", "2592x1944", "1920x1080", "1280x960", "1280x720", "800x600", "640x480", "640x360", "320x240" };
        private static readonly string[] Codecs = { "h264", "h265", "jpeg" };

        /// <summary>The children of the folders this part serves; null for other folders.</summary>
        public static IEnumerable<ConfigurationItem> ChildItems(SiteFile site, string owner, string folderType, Func<Item, ConfigurationItem> toItem)
        {
            switch (folderType)
            {
                case "StorageFolder":
                    var server = ItemOf(site, owner);
                    return server?.FQID.Kind == Kind.Server ? Storages(site, server).Select(s => StorageItem(s)) : null;
                case "TimeProfileFolder":
                    return TimeProfiles(site).Select(t => TimeProfileItem((JObject)t));
                case "RuleFolder":
                    return Rules(site).Select(r => RuleItem((JObject)r));
                case "StreamFolder":
                    var camera = ItemOf(site, owner);
                    return camera?.FQID.Kind == Kind.Camera ? new[] { StreamsItem(site, camera) } : null;
                default:
                    return null;
            }
        }

        public static ConfigurationItem Item(SiteFile site, string path)
        {
            var id = IdOf(path);
            switch (path.Substring(0, Math.Max(0, path.IndexOf('['))))
            {
                case "Storage":
                    var storage = AllStorages(site).FirstOrDefault(s => (string)s["id"] == id);
                    return storage == null ? null : StorageItem((JObject)storage);
                case "TimeProfile":
                    var profile = TimeProfiles(site).FirstOrDefault(t => (string)t["id"] == id);
                    return profile == null ? null : TimeProfileItem((JObject)profile);
                case "Rule":
                    var rule = Rules(site).FirstOrDefault(r => (string)r["id"] == id);
                    return rule == null ? null : RuleItem((JObject)rule);
                case "Streams":
                    var camera = Guid.TryParse(id, out var cameraId) ? site.Find(cameraId, Kind.Camera) : null;
                    return camera == null ? null : StreamsItem(site, camera);
                default:
                    return null;
            }
        }

        /// <summary>The driver streams of a device (children of its driver settings): two video streams for a camera, one metadata stream for a metadata device.</summary>
        public static IEnumerable<ConfigurationItem> DriverStreams(SiteFile site, Item device)
        {
            var id = device.FQID.ObjectId;
            return DeviceStreams(site, device).Select((stream, index) => new ConfigurationItem
            {
                Path = "DeviceDriverSettings[" + id + "]/Stream[" + (index + 1) + "]",
                ParentPath = "DeviceDriverSettings[" + id + "]",
                ItemType = "Stream",
                DisplayName = device.FQID.Kind == Kind.Camera ? "Video stream " + (index + 1) : "Metadata stream",
                Properties = ((JObject)stream).Properties().Select(p => new Property
                {
                    Key = "stream" + (index + 1) + "/" + p.Name + "/" + id,
                    Value = (string)p.Value,
                    DisplayName = p.Name,
                    IsSettable = true,
                    ValueTypeInfos = p.Name == "Resolution" ? Resolutions.Select(r => new ValueTypeInfo { Name = r, Value = r }).ToArray()
                        : p.Name == "Codec" ? Codecs.Select(c => new ValueTypeInfo { Name = c, Value = c }).ToArray() : new ValueTypeInfo[0]
                }).ToArray()
            });
        }

        /// <summary>
        /// Stores a storage, time profile, rule, driver stream or stream usage this part serves and returns it as stored
        /// (a driver stream: its device's driver settings, given by driverSettings); null for other items.
        /// </summary>
        public static ConfigurationItem Set(SiteFile site, ConfigurationItem item, Func<string, ConfigurationItem> driverSettings)
        {
            switch (item.ItemType)
            {
                case "Storage":
                    var storage = (JObject)AllStorages(site).FirstOrDefault(s => "Storage[" + (string)s["id"] + "]" == item.Path);
                    if (storage == null)
                    {
                        return null;
                    }
                    foreach (var field in StorageFields.Concat(new[] { "IsDefault" }))
                    {
                        var value = Value(item, field);
                        if (value != null)
                        {
                            storage[JsonName(field)] = value;
                        }
                    }
                    return StorageItem(storage);
                case "Rule":
                    var rule = (JObject)Rules(site).FirstOrDefault(r => "Rule[" + (string)r["id"] + "]" == item.Path);
                    if (rule == null)
                    {
                        return null;
                    }
                    rule["properties"] = new JObject(item.Properties.Where(p => p.Key != "Id").Select(p => new JProperty(p.Key, p.Value)));
                    return RuleItem(rule);
                case "Stream" when item.Path.StartsWith("DeviceDriverSettings["):
                    var device = site.Find(Guid.Parse(IdOf(item.Path.Substring(0, item.Path.IndexOf('/')))), Guid.Empty);
                    var index = int.Parse(IdOf(item.Path.Substring(item.Path.IndexOf('/') + 1))) - 1;
                    var stream = (JObject)DeviceStreams(site, device)[index];
                    foreach (var property in item.Properties)
                    {
                        stream[property.Key.Split('/')[1]] = property.Value;
                    }
                    return driverSettings("DeviceDriverSettings[" + device.FQID.ObjectId + "]");
                case "Streams":
                    var camera = site.Find(Guid.Parse(IdOf(item.Path)), Kind.Camera);
                    var usages = StreamUsages(site, camera);
                    foreach (var usage in item.Children ?? new ConfigurationItem[0])
                    {
                        var entry = usages.FirstOrDefault(u => "Video stream " + (int)u["stream"] == usage.DisplayName);
                        if (entry != null)
                        {
                            entry["record"] = Value(usage, "Record") ?? (string)entry["record"];
                            entry["liveDefault"] = Value(usage, "LiveDefault") ?? (string)entry["liveDefault"];
                        }
                    }
                    return StreamsItem(site, camera);
                default:
                    return null;
            }
        }

        /// <summary>A form validated again: AddRule's form with the fields its values open up; other forms as they are.</summary>
        public static ConfigurationItem Refresh(ConfigurationItem form)
        {
            if (form.DisplayName != "AddRule")
            {
                return form;
            }
            var values = form.Properties.ToDictionary(p => p.Key, p => p.Value);
            var fields = RuleFields(values);
            // Fields the client added (the actions' parameters) stay on the form.
            return NewForm(form.Path, form.DisplayName, fields.Concat(values.Keys.Where(k => !fields.Contains(k))), values);
        }

        /// <summary>The first round gives a method's form, the second runs the filled form; null for a method this part does not serve.</summary>
        public static ConfigurationItem Invoke(SiteFile site, ConfigurationItem item, string methodId, Func<Item, ConfigurationItem> toItem)
        {
            if (item.ItemType == FormType)
            {
                return item.DisplayName == methodId ? Run(site, item, toItem) : null;
            }
            var fields = FormFields(site, item, methodId);
            return fields == null ? null : NewForm(item.Path, methodId, fields, new Dictionary<string, string>());
        }

        private static string[] FormFields(SiteFile site, ConfigurationItem item, string methodId)
        {
            switch (methodId)
            {
                case "AddStorage" when item.ItemType == "StorageFolder":
                    return StorageFields;
                case "GetDevicesUsingStorage" when item.ItemType == "Storage":
                case "AddStream" when item.ItemType == "Streams":
                    return new string[0];
                case "ChangeDeviceRecordingStorage" when ItemOf(site, item.Path) != null:
                    return new[] { "ItemSelection", "moveData" };
                case "AddTimeProfile" when item.ItemType == "TimeProfileFolder":
                    return new[] { "Name", "Description", "TimeProfileType" };
                case "AddRecurringAppointment" when item.ItemType == "TimeProfile":
                    return AppointmentFields;
                case "RemoveRecurringAppointment" when item.ItemType == "TimeProfile":
                case "RemoveStream" when item.ItemType == "Streams":
                    return new[] { "ItemSelection" };
                case "AddRule" when item.ItemType == "RuleFolder":
                    return RuleFields(new Dictionary<string, string>());
                case "RemoveRule" when item.ItemType == "RuleFolder":
                    return new[] { "RemoveRulePath" };
                default:
                    return null;
            }
        }

        /// <summary>
        /// AddRule's fields: name, description and start type; an event start adds its group, type and sources; then the
        /// time conditions (each condition set opens its value), the start actions, once they are set the stop type (an
        /// event stop adds its group, type and sources) and once that is set the stop actions.
        /// </summary>
        private static string[] RuleFields(IDictionary<string, string> values)
        {
            string Get(string key) => values.TryGetValue(key, out var value) ? value : null;
            bool IsTrue(string key) => bool.TryParse(Get(key), out var on) && on;
            var fields = new List<string> { "Name", "Description", "StartRuleType" };
            var startType = Get("StartRuleType");
            if (string.IsNullOrEmpty(startType))
            {
                return fields.ToArray();
            }
            if (startType == "Event rule type")
            {
                fields.AddRange(new[] { "StartEventGroup", "StartEventType", "StartEventSources" });
            }
            fields.AddRange(new[] { "Always", "WithinTimeProfile", "OutsideTimeProfile", "TimeOfDayBetween", "DaysOfWeek" });
            if (IsTrue("WithinTimeProfile")) fields.Add("WithinTimeProfile.TimeProfile");
            if (IsTrue("OutsideTimeProfile")) fields.Add("OutsideTimeProfile.TimeProfile");
            if (IsTrue("TimeOfDayBetween")) fields.AddRange(new[] { "TimeOfDayBetween.StartTime", "TimeOfDayBetween.EndTime" });
            if (IsTrue("DaysOfWeek")) fields.Add("DaysOfWeek.Days");
            fields.Add("StartActions");
            if (string.IsNullOrEmpty(Get("StartActions")))
            {
                return fields.ToArray();
            }
            fields.Add("StopRuleType");
            var stopType = Get("StopRuleType");
            if (stopType == "Event rule type")
            {
                fields.AddRange(new[] { "StopEventGroup", "StopEventType", "StopEventSources" });
            }
            if (!string.IsNullOrEmpty(stopType))
            {
                fields.Add("StopActions");
            }
            return fields.ToArray();
        }

        private static ConfigurationItem Run(SiteFile site, ConfigurationItem form, Func<Item, ConfigurationItem> toItem)
        {
            var error = RunMethod(site, form, toItem, out var children);
            var result = new ConfigurationItem
            {
                Path = "InvokeResult[" + Guid.NewGuid() + "]",
                ItemType = "InvokeResult",
                DisplayName = form.DisplayName,
                Properties = new[]
                {
                    new Property { Key = "State", Value = error == null ? "Success" : "Error", DisplayName = "State" },
                    new Property { Key = "ErrorText", Value = error ?? string.Empty, DisplayName = "ErrorText" }
                },
                Children = children ?? new ConfigurationItem[0],
                ChildrenFilled = children != null
            };
            return result;
        }

        /// <summary>Runs a filled form; the error text, or null when it succeeded.</summary>
        private static string RunMethod(SiteFile site, ConfigurationItem form, Func<Item, ConfigurationItem> toItem, out ConfigurationItem[] children)
        {
            children = null;
            string Field(string key) => Value(form, key);
            switch (form.DisplayName)
            {
                case "AddStorage":
                    var server = ItemOf(site, form.Path);
                    if (string.IsNullOrEmpty(Field("Name")) || Storages(site, server).Any(s => (string)s["name"] == Field("Name")))
                    {
                        return "Name is empty or taken: " + Field("Name");
                    }
                    if (!int.TryParse(Field("RetainMinutes"), out _) || !int.TryParse(Field("MaxSize"), out _))
                    {
                        return "RetainMinutes and MaxSize must be whole numbers";
                    }
                    var storage = new JObject { ["id"] = Guid.NewGuid().ToString(), ["recordingServer"] = server.FQID.ObjectId.ToString(), ["isDefault"] = "False" };
                    foreach (var field in StorageFields)
                    {
                        storage[JsonName(field)] = Field(field) ?? string.Empty;
                    }
                    AllStorages(site).Add(storage);
                    return null;
                case "GetDevicesUsingStorage":
                    var used = (JObject)AllStorages(site).First(s => "Storage[" + (string)s["id"] + "]" == form.Path);
                    var recorder = site.Find(Guid.Parse((string)used["recordingServer"]), Guid.Empty);
                    children = DevicesOf(recorder).Where(d => StorageOf(site, d) == used).Select(toItem).ToArray();
                    return null;
                case "ChangeDeviceRecordingStorage":
                    var device = ItemOf(site, form.Path);
                    var selection = Field("ItemSelection");
                    var target = Storages(site, site.HardwareOf(device).GetParent())
                        .FirstOrDefault(s => "Storage[" + (string)s["id"] + "]" == selection || (string)s["name"] == selection);
                    if (target == null)
                    {
                        return "No storage " + selection + " on the device's recording server";
                    }
                    device.Properties["RecordingStorage"] = "Storage[" + (string)target["id"] + "]";
                    return null;
                case "AddTimeProfile":
                    if (string.IsNullOrEmpty(Field("Name")) || TimeProfiles(site).Any(t => (string)t["name"] == Field("Name")))
                    {
                        return "Name is empty or taken: " + Field("Name");
                    }
                    TimeProfiles(site).Add(new JObject
                    {
                        ["id"] = Guid.NewGuid().ToString(), ["name"] = Field("Name"), ["description"] = Field("Description") ?? string.Empty,
                        ["type"] = Field("TimeProfileType") ?? "Calendar", ["recurringAppointments"] = new JArray()
                    });
                    return null;
                case "AddRecurringAppointment":
                    if (!TimeSpan.TryParse(Field("RecurrenceOccurrenceStartTime"), CultureInfo.InvariantCulture, out var startTime) ||
                        !TimeSpan.TryParse(Field("RecurrenceOccurrenceDuration"), CultureInfo.InvariantCulture, out var duration) ||
                        !DateTime.TryParse(Field("RecurrenceRangeStartDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var rangeStart))
                    {
                        return "The start time, duration or range start is not valid";
                    }
                    var start = rangeStart.Date + startTime;
                    Appointments(ProfileOf(site, form.Path)).Add(new JObject
                    {
                        ["id"] = Guid.NewGuid().ToString(), ["name"] = Field("Subject"), ["start"] = start, ["end"] = start + duration,
                        ["frequency"] = Field("RecurrencePatternFrequency"), ["interval"] = IntOf(Field("RecurrencePatternInterval"), 1),
                        ["patternType"] = Field("RecurrencePatternType"), ["daysOfWeek"] = IntOf(Field("RecurrencePatternDaysOfWeek"), 0),
                        ["dayOfMonth"] = IntOf(Field("RecurrencePatternDayOfMonth"), 0), ["monthOfYear"] = IntOf(Field("RecurrencePatternMonthOfYear"), 0),
                        ["occurrenceOfDayInMonth"] = Field("RecurrencePatternOccurrenceOfDayInMonth"), ["rangeLimit"] = Field("RecurrenceRangeLimit"),
                        ["maxOccurrences"] = IntOf(Field("RecurrenceRangeMaxOccurrences"), 0)
                    });
                    return null;
                case "RemoveRecurringAppointment":
                    var appointments = Appointments(ProfileOf(site, form.Path));
                    var appointment = appointments.FirstOrDefault(a => (string)a["id"] == Field("ItemSelection"));
                    if (appointment == null)
                    {
                        return "No appointment " + Field("ItemSelection");
                    }
                    appointments.Remove(appointment);
                    return null;
                case "AddRule":
                    return AddRule(site, form);
                case "RemoveRule":
                    var rule = Rules(site).FirstOrDefault(r => "Rule[" + (string)r["id"] + "]" == Field("RemoveRulePath"));
                    if (rule == null)
                    {
                        return "No rule " + Field("RemoveRulePath");
                    }
                    Rules(site).Remove(rule);
                    return null;
                case "AddStream":
                    var camera = site.Find(Guid.Parse(IdOf(form.Path)), Kind.Camera);
                    var usages = StreamUsages(site, camera);
                    var free = Enumerable.Range(1, DeviceStreams(site, camera).Count).FirstOrDefault(n => usages.All(u => (int)u["stream"] != n));
                    if (free == 0)
                    {
                        return "Every stream of the device is in use";
                    }
                    usages.Add(new JObject { ["stream"] = free, ["record"] = "False", ["liveDefault"] = "False" });
                    return null;
                case "RemoveStream":
                    var streamUsages = StreamUsages(site, site.Find(Guid.Parse(IdOf(form.Path)), Kind.Camera));
                    var streamUsage = streamUsages.FirstOrDefault(u => "Video stream " + (int)u["stream"] == Field("ItemSelection"));
                    if (streamUsage == null || streamUsages.Count == 1)
                    {
                        return "The stream " + Field("ItemSelection") + " can't be removed";
                    }
                    streamUsages.Remove(streamUsage);
                    return null;
                default:
                    return "Method " + form.DisplayName + " is not served";
            }
        }

        /// <summary>A rule needs a free name, a start type and its actions; a time profile condition must name a time profile of the site.</summary>
        private static string AddRule(SiteFile site, ConfigurationItem form)
        {
            var values = form.Properties.Where(p => !string.IsNullOrEmpty(p.Value)).ToDictionary(p => p.Key, p => p.Value);
            values.TryGetValue("Name", out var name);
            if (string.IsNullOrEmpty(name) || Rules(site).Any(r => (string)r["properties"]?["Name"] == name))
            {
                return "Name is empty or taken: " + name;
            }
            if (!values.ContainsKey("StartRuleType") || !values.ContainsKey("StartActions"))
            {
                return "A rule needs a start type and start actions";
            }
            foreach (var condition in new[] { "WithinTimeProfile", "OutsideTimeProfile" })
            {
                if (values.TryGetValue(condition, out var on) && bool.TryParse(on, out var isOn) && isOn)
                {
                    values.TryGetValue(condition + ".TimeProfile", out var profile);
                    if (ProfileOf(site, profile ?? string.Empty) == null)
                    {
                        return "Value for " + condition + ".TimeProfile is not a time profile: " + profile;
                    }
                }
            }
            var id = Guid.NewGuid().ToString();
            Rules(site).Add(new JObject { ["id"] = id, ["properties"] = new JObject(values.Select(v => new JProperty(v.Key, v.Value))) });
            return null;
        }

        private static ConfigurationItem NewForm(string path, string methodId, IEnumerable<string> fields, IDictionary<string, string> values)
        {
            return new ConfigurationItem
            {
                Path = path,
                ItemType = FormType,
                DisplayName = methodId,
                Properties = fields.Select(f => new Property
                {
                    Key = f, DisplayName = f, IsSettable = true, Value = values.TryGetValue(f, out var value) ? value : null
                }).ToArray()
            };
        }

        private static JArray AllStorages(SiteFile site) => Array(site.Json, "storages");

        private static JArray TimeProfiles(SiteFile site) => Array(site.Json, "timeProfiles");

        private static JArray Rules(SiteFile site) => Array(site.Json, "rules");

        private static JArray Appointments(JObject profile) => Array(profile, "recurringAppointments");

        /// <summary>The storages of a recording server; the first listing gives a server without any its default storage.</summary>
        private static List<JObject> Storages(SiteFile site, Item server)
        {
            var id = server.FQID.ObjectId.ToString();
            var storages = AllStorages(site).Cast<JObject>().Where(s => (string)s["recordingServer"] == id).ToList();
            if (!storages.Any())
            {
                var storage = new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["recordingServer"] = id, ["name"] = "Local default", ["description"] = "Default storage",
                    ["diskPath"] = "C:\\MediaDatabase", ["retainMinutes"] = "10080", ["maxSize"] = "512000", ["isDefault"] = "True", ["signing"] = "False"
                };
                AllStorages(site).Add(storage);
                storages.Add(storage);
            }
            return storages;
        }

        /// <summary>The storage a device records to: the one it was moved to, else its server's default.</summary>
        private static JObject StorageOf(SiteFile site, Item device)
        {
            var storages = Storages(site, site.HardwareOf(device).GetParent());
            device.Properties.TryGetValue("RecordingStorage", out var path);
            return storages.FirstOrDefault(s => "Storage[" + (string)s["id"] + "]" == path) ?? storages.FirstOrDefault(s => (string)s["isDefault"] == "True");
        }

        private static IEnumerable<Item> DevicesOf(Item recorder)
        {
            return recorder.GetChildren().Where(h => h.FQID.Kind == Kind.Hardware).SelectMany(h => h.GetChildren());
        }

        private static ConfigurationItem StorageItem(JObject storage)
        {
            return new ConfigurationItem
            {
                Path = "Storage[" + (string)storage["id"] + "]",
                ParentPath = "RecordingServer[" + (string)storage["recordingServer"] + "]/StorageFolder",
                ItemType = "Storage",
                DisplayName = (string)storage["name"],
                Properties = StorageFields.Concat(new[] { "IsDefault" })
                    .Select(f => new Property { Key = f, DisplayName = f, Value = (string)storage[JsonName(f)], IsSettable = f != "IsDefault" })
                    .Append(new Property { Key = "Id", DisplayName = "Id", Value = (string)storage["id"] }).ToArray()
            };
        }

        private static ConfigurationItem TimeProfileItem(JObject profile)
        {
            var path = "TimeProfile[" + (string)profile["id"] + "]";
            foreach (var appointment in Appointments(profile).Where(a => a["id"] == null))
            {
                appointment["id"] = Guid.NewGuid().ToString();
            }
            return new ConfigurationItem
            {
                Path = path,
                ParentPath = "/TimeProfileFolder",
                ItemType = "TimeProfile",
                DisplayName = (string)profile["name"],
                Properties = new[]
                {
                    new Property { Key = "Name", DisplayName = "Name", Value = (string)profile["name"] },
                    new Property { Key = "Description", DisplayName = "Description", Value = (string)profile["description"] ?? string.Empty },
                    new Property { Key = "TimeProfileType", DisplayName = "TimeProfileType", Value = (string)profile["type"] ?? "Calendar" },
                    new Property { Key = "Id", DisplayName = "Id", Value = (string)profile["id"] }
                },
                Children = Appointments(profile).Select(a => new ConfigurationItem
                {
                    Path = "TimeProfileAppointmentRecur[" + (string)a["id"] + "]",
                    ParentPath = path,
                    ItemType = "TimeProfileAppointmentRecur",
                    DisplayName = (string)a["name"],
                    Properties = new[]
                    {
                        new Property { Key = "AppointmentRootId", DisplayName = "AppointmentRootId", Value = (string)a["id"] },
                        new Property { Key = "Subject", DisplayName = "Subject", Value = (string)a["name"] }
                    }
                }).ToArray(),
                ChildrenFilled = true
            };
        }

        private static ConfigurationItem RuleItem(JObject rule)
        {
            var properties = (rule["properties"] as JObject ?? new JObject()).Properties()
                .Select(p => new Property { Key = p.Name, DisplayName = p.Name, Value = (string)p.Value, IsSettable = true })
                .Append(new Property { Key = "Id", DisplayName = "Id", Value = (string)rule["id"] }).ToArray();
            return new ConfigurationItem
            {
                Path = "Rule[" + (string)rule["id"] + "]",
                ParentPath = "/RuleFolder",
                ItemType = "Rule",
                DisplayName = (string)rule["properties"]?["Name"],
                Properties = properties
            };
        }

        /// <summary>"Streams[camera id]": the driver streams the camera uses, each with Name, Record and LiveDefault.</summary>
        private static ConfigurationItem StreamsItem(SiteFile site, Item camera)
        {
            var path = "Streams[" + camera.FQID.ObjectId + "]";
            return new ConfigurationItem
            {
                Path = path,
                ParentPath = "Camera[" + camera.FQID.ObjectId + "]/StreamFolder",
                ItemType = "Streams",
                DisplayName = "Streams",
                Children = StreamUsages(site, camera).Select(u => new ConfigurationItem
                {
                    Path = path + "/Stream[" + (int)u["stream"] + "]",
                    ParentPath = path,
                    ItemType = "Stream",
                    DisplayName = "Video stream " + (int)u["stream"],
                    Properties = new[]
                    {
                        new Property { Key = "Name", DisplayName = "Name", Value = "Video stream " + (int)u["stream"] },
                        new Property { Key = "Record", DisplayName = "Record", Value = (string)u["record"], IsSettable = true },
                        new Property { Key = "LiveDefault", DisplayName = "LiveDefault", Value = (string)u["liveDefault"], IsSettable = true }
                    }
                }).ToArray(),
                ChildrenFilled = true
            };
        }

        /// <summary>The device's driver streams in its site entry; a camera starts with its two factory streams, a metadata device with one.</summary>
        private static JArray DeviceStreams(SiteFile site, Item device)
        {
            var json = site.JsonOf(device.FQID.ObjectId);
            if (json["streams"] == null)
            {
                json["streams"] = device.FQID.Kind == Kind.Camera
                    ? new JArray(VideoStream("30", "1920x1080"), VideoStream("15", "640x360"))
                    : device.FQID.Kind == Kind.Metadata
                        ? new JArray(new JObject { ["MetadataAnalytics"] = "no", ["MetadataEvents"] = "no" })
                        : new JArray();
            }
            return (JArray)json["streams"];
        }

        private static JObject VideoStream(string fps, string resolution)
        {
            var stream = new JObject();
            foreach (var key in VideoStreamKeys)
            {
                stream[key] = string.Empty;
            }
            stream["FPS"] = fps;
            stream["Resolution"] = resolution;
            stream["Codec"] = "h264";
            stream["Compression"] = "30";
            stream["ControlMode"] = "VariableBitRate";
            return stream;
        }

        /// <summary>The driver streams a camera uses: at first its first stream, recorded and shown live.</summary>
        private static JArray StreamUsages(SiteFile site, Item camera)
        {
            var json = site.JsonOf(camera.FQID.ObjectId);
            if (json["streamUsages"] == null)
            {
                json["streamUsages"] = new JArray(new JObject { ["stream"] = 1, ["record"] = "True", ["liveDefault"] = "True" });
            }
            return (JArray)json["streamUsages"];
        }

        private static JObject ProfileOf(SiteFile site, string path)
        {
            return (JObject)TimeProfiles(site).FirstOrDefault(t => "TimeProfile[" + (string)t["id"] + "]" == path);
        }

        /// <summary>The site item a path such as "RecordingServer[guid]" or "Camera[guid]/StreamFolder" starts with.</summary>
        private static Item ItemOf(SiteFile site, string path)
        {
            var slash = path.IndexOf('/');
            return Guid.TryParse(IdOf(slash > 0 ? path.Substring(0, slash) : path), out var id) ? site.Find(id, Guid.Empty) : null;
        }

        private static string IdOf(string path)
        {
            var open = path.IndexOf('[');
            var close = path.IndexOf(']');
            return open >= 0 && close > open ? path.Substring(open + 1, close - open - 1) : string.Empty;
        }

        private static string Value(ConfigurationItem item, string key) => item.Properties?.FirstOrDefault(p => p.Key == key)?.Value;

        private static string JsonName(string field) => field == "Signing" ? "signing" : char.ToLowerInvariant(field[0]) + field.Substring(1);

        private static int IntOf(string text, int fallback) => int.TryParse(text, out var value) ? value : fallback;

        private static JArray Array(JObject json, string name)
        {
            if (!(json[name] is JArray array))
            {
                array = new JArray();
                json[name] = array;
            }
            return array;
        }
    }
}
