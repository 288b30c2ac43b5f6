/*
 * Defines the role and permission contract and implements it with the configuration API of one
 * given server. Each instance creates its own client on first use. Every query reads the role
 * folder again, so results are never cached. Checks for the current user match the login user name
 * against each role's user folder. Changes are saved with SetItem, and a failed validation is
 * raised as ConfigApiValidationException. ServerType gives numeric codes for server editions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Administration
{
    public interface IUserConfigurationService
    {
        bool IsSupported { get; }
        bool IsAdmin();
        IEnumerable<ConfigurationItem> GetMyRoles();
        IList<ConfigurationItem> GetAllRoles();
        bool IsMemberOfRole(string roleName);
        ConfigurationItem GetRole(string roleName);
        ConfigurationItem CreateRole(string roleName, string description);
        void SetPermission(ConfigurationItem role, string securityNamespace, string name, bool allow);
        bool HasPermission(ConfigurationItem role, string securityNamespace, string name);
    }

    internal enum ServerType
    {
        Unknown = 0,
        Express = 250,
        Professional = 300,
        Enterprise = 400,
        EssentialPlus = 440,
        ExpressPlus = 460,
        ProfessionalPlus = 480,
        Expert = 500,
        Corporate = 600
    }

    /// <summary>
    /// Answers from the roles of the server's configuration API. The current user is the one
    /// logged in to the server; an administrators role has its Administrator property set. A
    /// permission is a role property named "namespace/name".
    /// </summary>
    [Localizable(false)]
    public class UserConfigurationService : IUserConfigurationService
    {
        private const string RoleFolderPath = "/RoleFolder";

        private readonly ServerId serverId;
        private ConfigApiClient client;

        public UserConfigurationService(ServerId serverId)
        {
            this.serverId = serverId;
        }

        /// <summary>
        /// Any exception while listing the role folder, including a failure to create the client,
        /// gives false instead of propagating.
        /// </summary>
        public bool IsSupported
        {
            get
            {
                try
                {
                    return Client.GetChildItems(RoleFolderPath) != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Counts as admin when any of the user's roles has an Administrator value that parses to
        /// true. A missing or non-boolean value counts as false.
        /// </summary>
        public bool IsAdmin()
        {
            return GetMyRoles().Any(r => bool.TryParse(ConfigApiHelper.GetProperty(r, "Administrator")?.Value, out bool isAdministrator) && isAdministrator);
        }

        /// <summary>
        /// Takes the user name from cached login settings and compares it, ignoring case, with the
        /// display names under each role's "/UserFolder". This makes one server call per role, and
        /// because the result is lazy, each enumeration repeats those calls.
        /// </summary>
        public IEnumerable<ConfigurationItem> GetMyRoles()
        {
            string userName = LoginSettingsCache.GetLoginSettings(serverId)?.UserName;
            return GetAllRoles().Where(r => (Client.GetChildItems(r.Path + "/UserFolder") ?? new ConfigurationItem[0])
                .Any(u => string.Equals(u.DisplayName, userName, StringComparison.OrdinalIgnoreCase)));
        }

        public IList<ConfigurationItem> GetAllRoles()
        {
            // A null child list becomes an empty list.
            return (Client.GetChildItems(RoleFolderPath) ?? new ConfigurationItem[0]).ToList();
        }

        public bool IsMemberOfRole(string roleName)
        {
            // Role names are matched exactly and case-sensitively against DisplayName.
            return GetMyRoles().Any(r => r.DisplayName == roleName);
        }

        /// <summary>
        /// Returns null when no role has the name.
        /// </summary>
        public ConfigurationItem GetRole(string roleName)
        {
            return GetAllRoles().FirstOrDefault(r => r.DisplayName == roleName);
        }

        /// <summary>
        /// Builds a new role under the role folder, with a path made from a new Guid. It returns
        /// the item as the server saved it, not the local object.
        /// </summary>
        public ConfigurationItem CreateRole(string roleName, string description)
        {
            var role = new ConfigurationItem
            {
                Path = "Role[" + Guid.NewGuid() + "]",
                ParentPath = RoleFolderPath,
                ItemType = "Role",
                DisplayName = roleName,
                Properties = new[]
                {
                    new Property { Key = "Name", Value = roleName, DisplayName = "Name" },
                    new Property { Key = "Description", Value = description, DisplayName = "Description" }
                }
            };
            return Save(role);
        }

        /// <summary>
        /// The key is namespace and name joined by "/": namespace "Ns" with name "Read" gives
        /// "Ns/Read". A missing property is added by building a new array, and the value is "True"
        /// or "False". The passed role is changed in place and saved at once, but the saved item is
        /// not returned.
        /// </summary>
        public void SetPermission(ConfigurationItem role, string securityNamespace, string name, bool allow)
        {
            string key = securityNamespace + "/" + name;
            if (!ConfigApiHelper.TryGetProperty(role, key, out Property property))
            {
                property = new Property { Key = key, DisplayName = name };
                role.Properties = role.Properties.Concat(new[] { property }).ToArray();
            }

            property.Value = allow.ToString();
            Save(role);
        }

        public bool HasPermission(ConfigurationItem role, string securityNamespace, string name)
        {
            // Reads only the passed item and makes no server call, so an outdated item gives an
            // outdated answer. bool.TryParse accepts the "True" that SetPermission writes.
            return bool.TryParse(ConfigApiHelper.GetProperty(role, securityNamespace + "/" + name)?.Value, out bool allowed) && allowed;
        }

        /// <summary>
        /// Returns the server's saved item, or throws ConfigApiValidationException when validation
        /// fails.
        /// </summary>
        private ConfigurationItem Save(ConfigurationItem item)
        {
            ValidateResult result = Client.SetItem(item);
            if (!result.ValidatedOk)
            {
                throw new ConfigApiValidationException(result);
            }

            return result.ResultItem;
        }

        /// <summary>
        /// The field is set only after Initialize returns, so a failing Initialize leaves it null
        /// and the next access tries again.
        /// </summary>
        private ConfigApiClient Client
        {
            get
            {
                if (client == null)
                {
                    var newClient = new ConfigApiClient { ServerAddress = serverId.ServerHostname, Serverport = serverId.Serverport };
                    newClient.Initialize();
                    client = newClient;
                }

                return client;
            }
        }
    }
}
