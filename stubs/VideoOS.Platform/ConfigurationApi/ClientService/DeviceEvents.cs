// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; the device events part of the configuration API stand-in.
// A hardware's site entry names the events its device offers and those the VMS subscribes:
//   "camera": { "events": [ "tns1:Device/tnsaxis:IO/VirtualInput Rising", ... ], "eventsUsed": [ ... ] }.
// They belong to the hardware's first camera ("HardwareDeviceEvent[camera id]", one child per event, "EventUsed"), and
// every event name of the site is a registered event type ("/EventTypeGroupFolder"). Subscribing changes "eventsUsed" of
// this process's site. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace VideoOS.ConfigurationApi.ClientService
{
    internal static class DeviceEvents
    {
        public const string DeviceEventType = "HardwareDeviceEvent";
        private const string GroupPath = "EventTypeGroup[" + "5d9a1a50-3f3c-4a43-9b8e-2000000000e1" + "]";

        /// <summary>The id of the event type of that name (the same on every run).</summary>
        public static Guid EventTypeId(string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("event type " + name)));
            }
        }

        public static bool IsGroup(string path) => path == GroupPath;

        /// <summary>The children of the device-event and event-type folders; null for other paths.</summary>
        public static IEnumerable<ConfigurationItem> ChildItems(SiteFile site, string owner, string folderType)
        {
            switch (folderType)
            {
                case "HardwareDeviceEventFolder":
                    var device = site.AllItems.FirstOrDefault(i => owner.EndsWith("[" + i.FQID.ObjectId + "]", StringComparison.OrdinalIgnoreCase));
                    var item = device == null ? null : Item(site, DeviceEventType + "[" + device.FQID.ObjectId + "]");
                    return item == null ? Enumerable.Empty<ConfigurationItem>() : new[] { item };
                case "EventTypeGroupFolder":
                    return new[] { new ConfigurationItem { Path = GroupPath, ParentPath = "/EventTypeGroupFolder", ItemType = "EventTypeGroup", DisplayName = "Device events" } };
                case "EventTypeFolder":
                    return owner == GroupPath ? EventTypes(site) : null;
                default:
                    return null;
            }
        }

        /// <summary>"HardwareDeviceEvent[device id]": the device's events as children, each with Id (its event type) and EventUsed.</summary>
        public static ConfigurationItem Item(SiteFile site, string path)
        {
            if (path == GroupPath)
            {
                return ChildItems(site, "/", "EventTypeGroupFolder").Single();
            }
            var device = Device(site, path);
            var camera = device == null ? null : CameraOf(site, device);
            if (camera == null)
            {
                return null;
            }
            var used = Names(camera["eventsUsed"]);
            var children = Names(camera["events"]).Select(name => new ConfigurationItem
            {
                Path = path,
                ParentPath = path,
                ItemType = "HardwareDeviceEventChildItem",
                DisplayName = name,
                Properties = new[]
                {
                    new Property { Key = "Id", Value = EventTypeId(name).ToString(), DisplayName = "Id", IsSettable = false },
                    new Property { Key = "EventUsed", Value = used.Contains(name).ToString(), DisplayName = "Event used",
                        ValueTypeInfos = new[] { new ValueTypeInfo { Value = "True" }, new ValueTypeInfo { Value = "False" } } }
                }
            }).ToArray();
            return new ConfigurationItem
            {
                Path = path,
                ParentPath = ItemTypeOf(device) + "[" + device.FQID.ObjectId + "]/HardwareDeviceEventFolder",
                ItemType = DeviceEventType,
                DisplayName = device.Name,
                Children = children,
                ChildrenFilled = true
            };
        }

        /// <summary>Stores the EventUsed values of the item's children; false when the path is no device's.</summary>
        public static bool Set(SiteFile site, ConfigurationItem item)
        {
            var device = Device(site, item.Path);
            var camera = device == null ? null : CameraOf(site, device);
            if (camera == null)
            {
                return false;
            }
            var used = Names(camera["eventsUsed"]);
            foreach (var child in item.Children ?? new ConfigurationItem[0])
            {
                var name = Names(camera["events"]).FirstOrDefault(n => EventTypeId(n).ToString() == child.Properties.FirstOrDefault(p => p.Key == "Id")?.Value);
                var value = child.Properties.FirstOrDefault(p => p.Key == "EventUsed")?.Value;
                if (name != null && bool.TryParse(value, out var isUsed))
                {
                    used.Remove(name);
                    if (isUsed)
                    {
                        used.Add(name);
                    }
                }
            }
            camera["eventsUsed"] = new JArray(used);
            return true;
        }

        private static IEnumerable<ConfigurationItem> EventTypes(SiteFile site)
        {
            return site.AllItems.Where(i => i.FQID.Kind == Kind.Hardware)
                .Select(h => site.JsonOf(h.FQID.ObjectId)?["camera"] as JObject)
                .SelectMany(c => Names(c?["events"]))
                .Distinct()
                .OrderBy(n => n)
                .Select(name => new ConfigurationItem
                {
                    Path = "EventType[" + EventTypeId(name) + "]",
                    ParentPath = GroupPath + "/EventTypeFolder",
                    ItemType = "EventType",
                    DisplayName = name,
                    Properties = new[]
                    {
                        new Property { Key = "Id", Value = EventTypeId(name).ToString(), DisplayName = "Id", IsSettable = false },
                        new Property { Key = "Name", Value = name, DisplayName = "Name" },
                        new Property { Key = "BuiltIn", Value = "False", DisplayName = "Built in", IsSettable = false }
                    }
                });
        }

        private static Item Device(SiteFile site, string path)
        {
            var prefix = DeviceEventType + "[";
            if (!path.StartsWith(prefix, StringComparison.Ordinal) || !path.EndsWith("]") || !Guid.TryParse(path.Substring(prefix.Length, path.Length - prefix.Length - 1), out var id))
            {
                return null;
            }
            return site.Find(id, Guid.Empty);
        }

        /// <summary>The site entry's "camera" object when the device is its hardware's first camera and it names events.</summary>
        private static JObject CameraOf(SiteFile site, Item device)
        {
            var hardware = device?.GetParent();
            if (device?.FQID.Kind != Kind.Camera || hardware?.FQID.Kind != Kind.Hardware
                || hardware.GetChildren().FirstOrDefault(c => c.FQID.Kind == Kind.Camera) != device)
            {
                return null;
            }
            var camera = site.JsonOf(hardware.FQID.ObjectId)?["camera"] as JObject;
            return camera?["events"] is JArray ? camera : null;
        }

        private static List<string> Names(JToken token) => (token as JArray)?.Select(t => (string)t).ToList() ?? new List<string>();

        private static string ItemTypeOf(Item item) => Kind.DefaultTypeToNameTable.TryGetValue(item.FQID.Kind, out var name) ? name : item.FQID.Kind.ToString();
    }
}
