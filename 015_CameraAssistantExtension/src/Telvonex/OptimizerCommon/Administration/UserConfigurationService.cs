using Telvonex.OptimizerCommon.Messages;
using Telvonex.OptimizerCommon.UI.Login;
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Reads and changes role membership and permissions on the management server.
    /// </summary>
    internal interface IUserConfigurationService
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

    /// <summary>
    /// Members carry explicit values, so reordering them does not change their numbers.
    /// </summary>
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
}
