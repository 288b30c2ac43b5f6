// Stand-in for the VMS SDK (VideoOS.*): not an SDK type; the device groups part of the configuration API stand-in.
// The site's "deviceGroups" ({ "kind": "Camera" | "Speaker" | "Output", "id", "name", "devices": [ device ids ],
// "groups": [ sub-groups of the same kind ] }) are served as the VMS serves its device groups: "/CameraGroupFolder"
// holds the top groups, "CameraGroup[id]" holds "CameraGroup[id]/CameraGroupFolder" (its sub-groups) and
// "CameraGroup[id]/CameraFolder" (its devices); likewise for speakers and outputs. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace VideoOS.ConfigurationApi.ClientService
{
    internal static class DeviceGroups
    {
        private static readonly Dictionary<string, Guid> Kinds = new Dictionary<string, Guid>
        {
            { "Camera", Kind.Camera }, { "Speaker", Kind.Speaker }, { "Output", Kind.Output }
        };

        /// <summary>The types of the two folders of a group ("CameraGroup[id]"); null for other paths.</summary>
        public static IEnumerable<string> FolderTypes(SiteFile site, string path)
        {
            var kind = All(site).FirstOrDefault(g => PathOf(g.Key, g.Value) == path).Value;
            return kind == null ? null : new[] { kind + "GroupFolder", kind + "Folder" };
        }

        /// <summary>The groups of "/CameraGroupFolder" or of a group's group folder, the devices of a group's device folder; null for other folders.</summary>
        public static IEnumerable<ConfigurationItem> ChildItems(SiteFile site, string owner, string folderType, Func<Item, ConfigurationItem> toItem)
        {
            if (owner == "/")
            {
                var kind = Kinds.Keys.FirstOrDefault(k => k + "GroupFolder" == folderType);
                return kind == null ? null : site.DeviceGroups.Where(g => (string)g["kind"] == kind).Select(g => GroupItem((JObject)g, kind, "/" + folderType));
            }
            var group = All(site).FirstOrDefault(g => PathOf(g.Key, g.Value) == owner);
            if (group.Key == null)
            {
                return null;
            }
            if (folderType == group.Value + "GroupFolder")
            {
                return (group.Key["groups"] ?? new JArray()).Select(g => GroupItem((JObject)g, group.Value, owner + "/" + folderType));
            }
            if (folderType == group.Value + "Folder")
            {
                // A device taken out of the site is no longer in its groups.
                return (group.Key["devices"] ?? new JArray()).Select(id => site.Find((Guid)id, Kinds[group.Value])).Where(d => d != null).Select(toItem);
            }
            return null;
        }

        /// <summary>Every group of the site with its kind's name, sub-groups taking their group's kind.</summary>
        private static IEnumerable<KeyValuePair<JObject, string>> All(SiteFile site)
        {
            return site.DeviceGroups.Where(g => Kinds.ContainsKey((string)g["kind"])).SelectMany(g => WithSubGroups((JObject)g, (string)g["kind"]));
        }

        private static IEnumerable<KeyValuePair<JObject, string>> WithSubGroups(JObject group, string kind)
        {
            return new[] { new KeyValuePair<JObject, string>(group, kind) }
                .Concat((group["groups"] ?? new JArray()).SelectMany(g => WithSubGroups((JObject)g, kind)));
        }

        private static string PathOf(JObject group, string kind) => kind + "Group[" + (string)group["id"] + "]";

        private static ConfigurationItem GroupItem(JObject group, string kind, string parentPath)
        {
            return new ConfigurationItem
            {
                Path = PathOf(group, kind),
                ParentPath = parentPath,
                ItemType = kind + "Group",
                DisplayName = (string)group["name"],
                Properties = new[]
                {
                    new Property { Key = "Name", Value = (string)group["name"], DisplayName = "Name" },
                    new Property { Key = "Id", Value = (string)group["id"], DisplayName = "Id", IsSettable = false }
                }
            };
        }
    }
}
