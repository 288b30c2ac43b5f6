// Stand-in for the VMS SDK (VideoOS.*): checks and grants the security actions of roles on items and kinds. A user may do an action
// when one of the user's roles is an administrators role of the site file ("administrator": true), lists the action in its
// "permissions", or was granted it on the item here. Grants are kept in this process. See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace VideoOS.Platform.Util
{
    public static class SecurityAccess
    {
        private static readonly object GrantsLock = new object();
        private static readonly Dictionary<string, bool> Grants = new Dictionary<string, bool>();

        /// <summary>Throws NotAuthorizedMIPException when the logged-on user may not do the action on the item.</summary>
        public static void CheckPermission(Item item, string actionId)
        {
            Check(SiteFile.Current.LogonUser, item.FQID.ObjectId, actionId);
        }

        /// <summary>The same for another user, named by SID, id or name.</summary>
        public static void CheckPermission(Item item, string actionId, string userSid)
        {
            var user = SiteFile.Current.Users.FirstOrDefault(u => (string)u["sid"] == userSid || (string)u["id"] == userSid || (string)u["name"] == userSid);
            Check(user, item.FQID.ObjectId, actionId);
        }

        /// <summary>Checks an action on a whole kind (security namespace) of items.</summary>
        public static void CheckPermission(Guid kind, string actionId)
        {
            Check(SiteFile.Current.LogonUser, kind, actionId);
        }

        /// <summary>Grants or revokes an action of a role (id or name) on the item.</summary>
        public static void SetPermittedAction(string roleId, Item item, string actionId, bool allowed)
        {
            var role = FindRole(roleId) ?? throw new ArgumentMIPException("Unknown role " + roleId);
            lock (GrantsLock)
            {
                Grants[Key((string)role["id"], item.FQID.ObjectId, actionId)] = allowed;
            }
        }

        private static void Check(JToken user, Guid target, string actionId)
        {
            var roles = (user?["roles"] ?? new JArray()).Select(r => FindRole((string)r)).Where(r => r != null).ToList();
            bool allowed = roles.Any(r => (bool?)r["administrator"] == true
                || (r["permissions"] as JObject)?[actionId]?.Value<bool>() == true
                || IsGranted((string)r["id"], target, actionId));
            if (!allowed)
            {
                throw new NotAuthorizedMIPException($"{(string)user?["name"]} may not {actionId}");
            }
        }

        private static bool IsGranted(string roleId, Guid target, string actionId)
        {
            lock (GrantsLock)
            {
                return Grants.TryGetValue(Key(roleId, target, actionId), out var allowed) && allowed;
            }
        }

        private static JToken FindRole(string idOrName)
        {
            return SiteFile.Current.Roles.FirstOrDefault(r => string.Equals((string)r["id"], idOrName, StringComparison.OrdinalIgnoreCase) || (string)r["name"] == idOrName);
        }

        private static string Key(string roleId, Guid target, string actionId)
        {
            return roleId.ToLowerInvariant() + "|" + target + "|" + actionId;
        }
    }
}
