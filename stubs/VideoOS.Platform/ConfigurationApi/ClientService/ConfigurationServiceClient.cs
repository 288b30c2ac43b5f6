// Stand-in for the VMS SDK (VideoOS.*): the management server's configuration API, answered from the site file
// (recording servers, hardware, devices, roles). Saved items change the site items of this process only. See the README.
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
            "RecordingServerFolder", "RoleFolder", "TimeProfileFolder", "RuleFolder", "AccessControlSystemFolder"
        };

        private static readonly Dictionary<Guid, string> DeviceTypes = new Dictionary<Guid, string>
        {
            { Kind.Camera, "Camera" }, { Kind.Microphone, "Microphone" }, { Kind.Speaker, "Speaker" },
            { Kind.Metadata, "Metadata" }, { Kind.InputEvent, "InputEvent" }, { Kind.Output, "Output" }
        };

        private readonly SiteFile site;

        /// <summary>Connects to the management server at the address; it must be the site's.</summary>
        public ConfigurationServiceClient(string serverAddress, int port)
        {
            site = SiteFile.Current;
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
            return ToConfigurationItem(FindItem(path)) ?? FindRole(path) ?? DriverSettings(path);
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
            return new ValidateResult { ValidatedOk = errors.Length == 0, ResultItem = item, ErrorResults = errors };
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
            var siteItem = FindItem(item.Path);
            if (!result.ValidatedOk || siteItem == null)
            {
                result.ValidatedOk = false;
                return result;
            }
            siteItem.Name = item.DisplayName;
            siteItem.Enabled = item.EnableProperty.Enabled;
            foreach (var property in item.Properties.Where(p => p.Key != "Id" && p.Key != "Channel"))
            {
                siteItem.Properties[property.Key] = property.Value;
            }
            result.ResultItem = ToConfigurationItem(siteItem);
            return result;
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
                    return FindRole(path) != null ? new[] { Folder(path + "/UserFolder", path, "UserFolder", "Users") } : null;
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
                case "TimeProfileFolder":
                    return (site.Json["timeProfiles"] ?? new JArray()).Select(t => new ConfigurationItem
                    {
                        Path = "TimeProfile[" + (string)t["id"] + "]", ParentPath = "/TimeProfileFolder", ItemType = "TimeProfile", DisplayName = (string)t["name"]
                    });
                case "UserFolder":
                    var role = site.Roles.FirstOrDefault(r => "Role[" + (string)r["id"] + "]" == owner);
                    return role == null ? null : site.Users.Where(u => IsMember((JObject)u, (JObject)role)).Select(u => UserItem((JObject)u, owner));
                default:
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
            return new ConfigurationItem { Path = path, ItemType = type, DisplayName = item.Name, Children = new[] { group }, ChildrenFilled = true };
        }

        private ConfigurationItem FindRole(string path)
        {
            var role = site.Roles.FirstOrDefault(r => "Role[" + (string)r["id"] + "]" == path);
            return role != null ? RoleItem((JObject)role) : null;
        }

        private static ConfigurationItem RoleItem(JObject role)
        {
            var path = "Role[" + (string)role["id"] + "]";
            return new ConfigurationItem
            {
                Path = path,
                ParentPath = "/RoleFolder",
                ItemType = "Role",
                DisplayName = (string)role["name"],
                Properties = ScalarProperties(role)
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
