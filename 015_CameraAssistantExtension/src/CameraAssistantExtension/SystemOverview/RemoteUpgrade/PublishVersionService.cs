using System;
using System.Collections.Generic;
using System.Net;
using Telvonex.OptimizerCommon.SystemControl;
using VideoOS.Platform;

namespace CameraAssistantExtension.SystemOverview.RemoteUpgrade
{
    /// <summary>
    /// The version published for remote upgrade lies on the management server; a machine that runs
    /// the management server has the published version itself.
    /// </summary>
    internal class PublishVersionService
    {
        /// <summary>
        /// True when the master site's management server runs on this machine.
        /// </summary>
        public bool ManagementServerExists
        {
            get
            {
                var managementServerHost = EnvironmentManager.Instance.MasterSite.ServerId.Uri.Host;
                return DnsNameHelper.TryGetIpAddressesFromDnsName(Environment.MachineName, out List<IPAddress> ownAddresses)
                       && DnsNameHelper.IsSameMachine(managementServerHost, ownAddresses);
            }
        }
    }
}
