// Stand-in for the VMS SDK (VideoOS.*): the management server's configuration API, answered from the site file
// (recording servers, hardware, devices, roles; device groups in DeviceGroups; storages, time profiles, rules and
// streams in RecordingSetup). Saved items change the site items of this process only. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace VideoOS.ConfigurationApi.ClientService
{
    public class ConfigurationServiceClient : IConfigurationService
    {
        private static readonly string[] RootFolders =
        {
            "RecordingServerFolder", "RoleFolder", "TimeProfileFolder", "RuleFolder", "AccessControlSystemFolder", "EventTypeGroupFolder",
            "CameraGroupFolder", "SpeakerGroupFolder", "OutputGroupFolder"
        };

        private static readonly Dictionary<Guid, string> DeviceTypes = new Dictionary<Guid, string>
        {
            { Kind.Camera, "Camera" }, { Kind.Microphone, "Microphone" }, { Kind.Speaker, "Speaker" },
            { Kind.Metadata, "Metadata" }, { Kind.InputEvent, "InputEvent" }, { Kind.Output, "Output" }
        };

        /// <summary>The site loaded now: a client kept across a new site load answers from the new one.</summary>
        private SiteFile site => SiteFile.Current;

        /// <summary>Connects to the management server at the address; it must be the site's.</summary>
        public ConfigurationServiceClient(string serverAddress, int port)
        {
            var serverId = site.ManagementServer.FQID.ServerId;
            if (!string.Equals(serverId.ServerHostname, serverAddress, StringComparison.OrdinalIgnoreCase) || serverId.Serverport != port)
            {
                throw new CommunicationMIPException($"No management server at {serverAddress}:{port}");
            }
        }

        public ConfigurationItem GetItem(string path)
        {
            if (path == "/")
            {
                return Folder("/", null, "ManagementServer", site.Name);
            }
            var slash = path.LastIndexOf('/');
            if (slash >= 0)
            {
                var folderType = path.Substring(slash + 1);
                return ChildItemsOf(path.Substring(0, slash == 0 ? 1 : slash))?.FirstOrDefault(c => c.ItemType == folderType);
            }
            return ToConfigurationItem(FindItem(path)) ?? FindRole(path) ?? DriverSettings(path) ?? DeviceEvents.Item(site, path) ?? RecordingSetup.Item(site, path);
        }

        public ConfigurationItem[] GetChildItems(string path)
        {
            return ChildItemsOf(path)?.ToArray();
        }

        /// <summary>A property that offers values must hold one of them.</summary>
        public ValidateResult ValidateItem(ConfigurationItem item)
        {
            var errors = item.Properties
                .Where(p => p.ValueTypeInfos.Length > 0 && p.ValueTypeInfos.All(v => v.Value != p.Value))
                .Select(p => new ErrorResult { ErrorProperty = p.Key, ErrorText = $"{p.Value} is not an allowed value", ErrorTextId = "ErrorOutOfRange" })
                .ToArray();
            // A method's form validated again comes back refreshed.
            var resultItem = item.ItemType == RecordingSetup.FormType ? RecordingSetup.Refresh(item) : item;
            return new ValidateResult { ValidatedOk = errors.Length == 0, ResultItem = resultItem, ErrorResults = errors };
        }

        /// <summary>Stores name, enabled state and properties on the site item the path names.</summary>
        public ValidateResult SetItem(ConfigurationItem item)
        {
            var result = ValidateItem(item);
            if (result.ValidatedOk && item.ItemType == "Role")
            {
                result.ResultItem = SetRole(item);
                return result;
            }
            if (item.ItemType == DeviceEvents.DeviceEventType)
            {
                result.ValidatedOk = DeviceEvents.Set(site, item);
                result.ResultItem = DeviceEvents.Item(site, item.Path);
                return result;
            }
            if (item.ItemType == "DeviceSettings" || item.ItemType == "HardwareSettings")
            {
                // A driver settings group: each "device/Key/id" (or "hardware/...") property is the item's Key.
                var owner = DriverSettings(item.ParentPath ?? string.Empty) != null ? site.Find(Guid.Parse(item.ParentPath.Substring(item.ParentPath.IndexOf('[') + 1).TrimEnd(']')), Guid.Empty) : null;
                if (!result.ValidatedOk || owner == null)
                {
                    result.ValidatedOk = false;
                    return result;
                }
                foreach (var property in item.Properties.Where(p => p.Key.Split('/').Length == 3))
                {
                    owner.Properties[property.Key.Split('/')[1]] = property.Value;
                }
                result.ResultItem = DriverSettings(item.ParentPath).Children[0];
                return result;
            }
            var stored = result.ValidatedOk ? RecordingSetup.Set(site, item, DriverSettings) : null;
            if (stored != null)
            {
                result.ResultItem = stored;
                return result;
            }
            var siteItem = FindItem(item.Path);
            if (!result.ValidatedOk || siteItem == null)
            {
                result.ValidatedOk = false;
                return result;
            }
            // The Name property is the item's name.
            siteItem.Name = item.Properties.FirstOrDefault(p => p.Key == "Name")?.Value ?? item.DisplayName;
            siteItem.Enabled = item.EnableProperty.Enabled;
            foreach (var property in item.Properties.Where(p => p.Key != "Id" && p.Key != "Channel" && p.Key != "Name" && p.Key != "HardwareDriverPath"))
            {
                siteItem.Properties[property.Key] = property.Value;
            }
            result.ResultItem = ToConfigurationItem(siteItem);
            return result;
        }

        /// <summary>
        /// "DeleteHardware" on a hardware folder: the first call returns the form (ItemSelection: the hardware's
        /// path), the second takes the hardware out of the site and returns the finished task. The recording set-up
        /// methods are RecordingSetup's. No other method is served.
        /// </summary>
        public ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId)
        {
            var recordingSetup = RecordingSetup.Invoke(site, item, methodId, ToConfigurationItem);
            if (recordingSetup != null)
            {
                return recordingSetup;
            }
            if (methodId == "DeleteHardware" && item.ItemType == "HardwareFolder")
            {
                return new ConfigurationItem
                {
                    Path = item.Path, ItemType = "InvokeInfo", DisplayName = methodId,
                    Properties = new[] { new Property { Key = "ItemSelection", DisplayName = "ItemSelection", IsSettable = true } }
                };
            }
            if (methodId == "DeleteHardware" && item.ItemType == "InvokeInfo")
            {
                var hardware = FindItem(item.Properties.FirstOrDefault(p => p.Key == "ItemSelection")?.Value ?? string.Empty);
                if (hardware == null || hardware.FQID.Kind != Kind.Hardware)
                {
                    throw new ArgumentMIPException("No hardware at " + item.Properties.FirstOrDefault(p => p.Key == "ItemSelection")?.Value);
                }
                site.Remove(hardware);
                // The task comes back already at State Success, with the hardware removed from the
                // site before the method returns. The management server instead runs such a task
                // in the background, so the caller reads its state again until the task finishes.
                return new ConfigurationItem
                {
                    Path = "Task[" + Guid.NewGuid() + "]", ItemType = "Task", DisplayName = methodId,
                    Properties = new[] { new Property { Key = "State", Value = "Success", DisplayName = "State" } }
                };
            }
            throw new ArgumentMIPException($"Method '{methodId}' is not served on {item.Path}");
        }

        private IEnumerable<ConfigurationItem> ChildItemsOf(string path)
        {
            if (path == "/")
            {
                return RootFolders.Select(f => Folder("/" + f, "/", f, f));
            }
            var slash = path.LastIndexOf('/');
            if (slash < 0)
            {
                var item = FindItem(path);
                if (item == null)
                {
                    if (DeviceEvents.IsGroup(path))
                    {
                        return new[] { Folder(path + "/EventTypeFolder", path, "EventTypeFolder", "Event types") };
                    }
                    return FindRole(path) != null ? new[] { Folder(path + "/UserFolder", path, "UserFolder", "Users") } : DeviceGroups.FolderTypes(site, path)?.Select(f => Folder(path + "/" + f, path, f, f));
                }
                return FolderTypesOf(item).Select(f => Folder(path + "/" + f, path, f, f));
            }
            var owner = path.Substring(0, slash == 0 ? 1 : slash);
            var folderType = path.Substring(slash + 1);
            switch (folderType)
            {
                case "RecordingServerFolder":
                    return Servers(site.ManagementServer).Where(s => s.FQID.ServerId.ServerType == ServerId.CorporateRecordingServerType).Select(ToConfigurationItem);
                case "HardwareFolder":
                    return FindItem(owner)?.GetChildren().Where(c => c.FQID.Kind == Kind.Hardware).Select(ToConfigurationItem);
                case "RoleFolder":
                    return site.Roles.Select(r => RoleItem((JObject)r));
                case "UserFolder":
                    var role = site.Roles.FirstOrDefault(r => "Role[" + (string)r["id"] + "]" == owner);
                    return role == null ? null : site.Users.Where(u => IsMember((JObject)u, (JObject)role)).Select(u => UserItem((JObject)u, owner));
                default:
                    var events = DeviceEvents.ChildItems(site, owner, folderType) ?? DeviceGroups.ChildItems(site, owner, folderType, ToConfigurationItem) ?? RecordingSetup.ChildItems(site, owner, folderType, ToConfigurationItem);
                    if (events != null)
                    {
                        return events;
                    }
                    if (folderType == "DeviceDriverSettingsFolder" && FindItem(owner) is Item device && DeviceTypes.ContainsKey(device.FQID.Kind))
                    {
                        return new[] { DriverSettings("DeviceDriverSettings[" + device.FQID.ObjectId + "]") };
                    }
                    var deviceType = DeviceTypes.FirstOrDefault(d => d.Value + "Folder" == folderType);
                    if (deviceType.Value != null)
                    {
                        return FindItem(owner)?.GetChildren().Where(c => c.FQID.Kind == deviceType.Key).Select(ToConfigurationItem);
                    }
                    return owner == "/" || FindItem(owner) != null ? Enumerable.Empty<ConfigurationItem>() : null;
            }
        }

        private static IEnumerable<Item> Servers(Item item)
        {
            foreach (var child in item.GetChildren().Where(c => c.FQID.Kind == Kind.Server))
            {
                yield return child;
                foreach (var grandChild in Servers(child))
                {
                    yield return grandChild;
                }
            }
        }

        private static IEnumerable<string> FolderTypesOf(Item item)
        {
            if (item.FQID.Kind == Kind.Server)
            {
                return new[] { "HardwareFolder", "StorageFolder" };
            }
            if (item.FQID.Kind == Kind.Hardware)
            {
                return DeviceTypes.Values.Select(t => t + "Folder");
            }
            if (DeviceTypes.ContainsKey(item.FQID.Kind))
            {
                return new[] { "HardwareDeviceEventFolder", "DeviceDriverSettingsFolder" }.Concat(item.FQID.Kind == Kind.Camera ? new[] { "StreamFolder" } : new string[0]);
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>Finds the site item of a path such as "Camera[guid]".</summary>
        private Item FindItem(string path)
        {
            var open = path.IndexOf('[');
            if (open < 0 || !path.EndsWith("]") || !Guid.TryParse(path.Substring(open + 1, path.Length - open - 2), out var id))
            {
                return null;
            }
            var item = site.Find(id, Guid.Empty);
            if (item == null || item.FQID.Kind == Kind.Role || item.FQID.Kind == Kind.User)
            {
                return null;
            }
            return ItemTypeOf(item) == path.Substring(0, open) ? item : null;
        }

        private static string ItemTypeOf(Item item)
        {
            if (item.FQID.Kind == Kind.Server)
            {
                return item.FQID.ServerId.ServerType == ServerId.CorporateRecordingServerType ? "RecordingServer" : "Server";
            }
            return Kind.DefaultTypeToNameTable.TryGetValue(item.FQID.Kind, out var name) ? name : item.FQID.Kind.ToString();
        }

        private ConfigurationItem ToConfigurationItem(Item item)
        {
            if (item == null)
            {
                return null;
            }
            var itemType = ItemTypeOf(item);
            var parent = item.GetParent();
            string parentPath = null;
            if (parent != null)
            {
                parentPath = ItemTypeOf(parent) + "[" + parent.FQID.ObjectId + "]/" + (DeviceTypes.TryGetValue(item.FQID.Kind, out var type) ? type : itemType) + "Folder";
            }
            var properties = item.Properties.Select(p => new Property { Key = p.Key, Value = p.Value, DisplayName = p.Key }).ToList();
            properties.Add(new Property { Key = "Id", Value = item.FQID.ObjectId.ToString(), DisplayName = "Id", IsSettable = false });
            if (item.Properties.TryGetValue("Driver", out var driver))
            {
                // Hardware served by a plug-in driver names the driver's path.
                properties.Add(new Property { Key = "HardwareDriverPath", Value = "HardwareDriver[" + driver.ToLowerInvariant() + "]", DisplayName = "HardwareDriverPath", IsSettable = false });
            }
            if (item.FQID.Kind == Kind.Hardware || DeviceTypes.ContainsKey(item.FQID.Kind))
            {
                // The name and the settings every device has, with their defaults until set.
                properties.Add(new Property { Key = "Name", Value = item.Name, DisplayName = "Name" });
                var settings = item.FQID.Kind == Kind.Hardware ? new[] { "Description" }
                    : item.FQID.Kind == Kind.Camera ? new[] { "Description", "RecordingEnabled", "CoverageDepth", "CoverageDirection", "CoverageFieldOfView", "GisPoint" }
                    : new[] { "Description", "RecordingEnabled" };
                foreach (var key in settings.Where(k => !item.Properties.ContainsKey(k)))
                {
                    var value = key == "RecordingEnabled" ? "True" : key == "GisPoint" ? "POINT EMPTY" : key == "Description" ? string.Empty : "0";
                    properties.Add(new Property { Key = key, Value = value, DisplayName = key });
                }
            }
            if (DeviceTypes.ContainsKey(item.FQID.Kind) && !item.Properties.ContainsKey("Channel"))
            {
                // Devices without a channel in the site file are numbered by their place under the hardware.
                var channel = parent?.GetChildren().Where(c => c.FQID.Kind == item.FQID.Kind).ToList().IndexOf(item) ?? 0;
                properties.Add(new Property { Key = "Channel", Value = channel.ToString(), DisplayName = "Channel", IsSettable = false });
            }
            return new ConfigurationItem
            {
                Path = itemType + "[" + item.FQID.ObjectId + "]",
                ParentPath = parentPath,
                ItemType = itemType,
                DisplayName = item.Name,
                Properties = properties.ToArray(),
                EnableProperty = new EnablePropertyInfo { Enabled = item.Enabled }
            };
        }

        /// <summary>A user is in a role that lists the user's name in "users" or that the user lists (name or id) in "roles".</summary>
        private static bool IsMember(JObject user, JObject role)
        {
            return (role["users"] ?? new JArray()).Any(u => (string)u == (string)user["name"])
                || (user["roles"] ?? new JArray()).Any(r => (string)r == (string)role["name"] || (string)r == (string)role["id"]);
        }

        /// <summary>Stores a role's name and properties in the site's roles; a role path not there yet adds the role.</summary>
        private ConfigurationItem SetRole(ConfigurationItem item)
        {
            var role = (JObject)site.Roles.FirstOrDefault(r => "Role[" + (string)r["id"] + "]" == item.Path);
            if (role == null)
            {
                role = new JObject { ["id"] = item.Path.Substring(5, item.Path.Length - 6) };
                site.Roles.Add(role);
            }
            role["name"] = item.DisplayName;
            var permissions = role["permissions"] as JObject ?? new JObject();
            foreach (var property in item.Properties)
            {
                if (property.Key.Contains("/"))
                {
                    permissions[property.Key] = property.Value;
                }
                else if (property.Key != "Id" && property.Key != "Name")
                {
                    role[char.ToLowerInvariant(property.Key[0]) + property.Key.Substring(1)] = property.Value;
                }
            }
            role["permissions"] = permissions;
            return RoleItem(role);
        }

        /// <summary>
        /// "HardwareDriverSettings[id]" and "DeviceDriverSettings[id]": one settings group (the first child)
        /// holding the item's site properties as "hardware/Key/id" or "device/Key/id".
        /// </summary>
        private ConfigurationItem DriverSettings(string path)
        {
            var open = path.IndexOf('[');
            if (open < 0 || !path.EndsWith("]") || !Guid.TryParse(path.Substring(open + 1, path.Length - open - 2), out var id))
            {
                return null;
            }
            var type = path.Substring(0, open);
            var item = site.Find(id, type == "HardwareDriverSettings" ? Kind.Hardware : Guid.Empty);
            if (item == null || (type != "HardwareDriverSettings" && type != "DeviceDriverSettings") ||
                (type == "DeviceDriverSettings" && !DeviceTypes.ContainsKey(item.FQID.Kind)))
            {
                return null;
            }
            var prefix = type == "HardwareDriverSettings" ? "hardware/" : "device/";
            var group = new ConfigurationItem
            {
                Path = path + "/Settings",
                ParentPath = path,
                ItemType = type.Replace("DriverSettings", "Settings"),
                DisplayName = item.Name,
                Properties = item.Properties.Select(p => new Property { Key = prefix + p.Key + "/" + id, Value = p.Value, DisplayName = p.Key }).ToArray()
            };
            var streams = type == "DeviceDriverSettings" ? RecordingSetup.DriverStreams(site, item) : Enumerable.Empty<ConfigurationItem>();
            return new ConfigurationItem { Path = path, ItemType = type, DisplayName = item.Name, Children = new[] { group }.Concat(streams).ToArray(), ChildrenFilled = true };
        }

        private ConfigurationItem FindRole(string path)
        {
            var role = site.Roles.FirstOrDefault(r => "Role[" + (string)r["id"] + "]" == path);
            return role != null ? RoleItem((JObject)role) : null;
        }

        /// <summary>The management server's overall rights the plug-ins ask a role for ("namespace/right").</summary>
        private static readonly string[] ManagementServerRights = { "Management Server/GENERIC_READ" };

        /// <summary>An administrators role ("administrator": true) holds every right, whatever its permissions say.</summary>
        private static ConfigurationItem RoleItem(JObject role)
        {
            var path = "Role[" + (string)role["id"] + "]";
            var properties = ScalarProperties(role);
            if ((bool?)role["administrator"] == true)
            {
                properties = properties.Where(p => !ManagementServerRights.Contains(p.Key))
                    .Concat(ManagementServerRights.Select(r => new Property { Key = r, Value = "True", DisplayName = r })).ToArray();
            }
            return new ConfigurationItem
            {
                Path = path,
                ParentPath = "/RoleFolder",
                ItemType = "Role",
                DisplayName = (string)role["name"],
                Properties = properties
            };
        }

        private static ConfigurationItem UserItem(JObject user, string rolePath)
        {
            return new ConfigurationItem
            {
                Path = "User[" + ((string)user["sid"] ?? (string)user["name"]) + "]",
                ParentPath = rolePath + "/UserFolder",
                ItemType = "User",
                DisplayName = (string)user["name"],
                Properties = ScalarProperties(user)
            };
        }

        /// <summary>The file's scalar values as properties, with the key's first letter upper case ("name" gives "Name").</summary>
        private static Property[] ScalarProperties(JObject json)
        {
            var properties = json.Properties().Where(p => p.Value is JValue)
                .Select(p => new Property { Key = char.ToUpperInvariant(p.Name[0]) + p.Name.Substring(1), Value = (string)p.Value, DisplayName = p.Name });
            // A role's "permissions" ({"namespace/name": true}) become properties of the same keys.
            var permissions = (json["permissions"] as JObject)?.Properties()
                .Select(p => new Property { Key = p.Name, Value = (string)p.Value, DisplayName = p.Name }) ?? Enumerable.Empty<Property>();
            return properties.Concat(permissions).ToArray();
        }

        private static ConfigurationItem Folder(string path, string parentPath, string itemType, string displayName)
        {
            return new ConfigurationItem { Path = path, ParentPath = parentPath, ItemType = itemType, DisplayName = displayName };
        }
    }
}
