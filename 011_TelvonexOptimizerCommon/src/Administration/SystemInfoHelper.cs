using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    internal static class SystemInfoHelper
    {
        /// <summary>
        /// The product of the site's management server: a corporate management server gives
        /// Corporate; any other server type is not known here and gives Unknown.
        /// </summary>
        public static ServerType GetServerType()
        {
            string serverType = EnvironmentManager.Instance.MasterSite?.ServerId?.ServerType;
            return serverType == ServerId.CorporateManagementServerType ? ServerType.Corporate : ServerType.Unknown;
        }
    }
}
