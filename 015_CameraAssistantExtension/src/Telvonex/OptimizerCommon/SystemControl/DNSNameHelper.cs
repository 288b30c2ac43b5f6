/*
 * Resolves a host name to its IP addresses and checks whether any of them matches a given address
 * list. IsSameMachine builds on TryGetIpAddressesFromDnsName and treats a failed lookup as no
 * match.
 */
namespace Telvonex.OptimizerCommon.SystemControl
{
    using System.Collections.Generic;
    using Telvonex.OptimizerCommon.Tracking;
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    public static class DnsNameHelper
    {
        public static bool TryGetIpAddressesFromDnsName(string hostname, out List<IPAddress> ipList)
        {
            try
            {
                ipList = new List<IPAddress>(Dns.GetHostAddresses(hostname));
                return true;
            }
            catch (Exception ex)
            {
                // A SocketException, as raised when a name cannot be resolved, is returned as
                // false without being reported. Any other failure goes to the tracker along with
                // the host name.
                if (!(ex is SocketException))
                {
                    Tracker.Instance.TrackError("Get IP List Error", ex, "Hostname: " + hostname);
                }
            }

            // On failure the out list is empty rather than null, so callers can enumerate it
            // without a check.
            ipList = new List<IPAddress>();
            return false;
        }

        public static bool IsSameMachine(string hostname, List<IPAddress> ipList)
        {
            bool isSameMachine = false;
            if (TryGetIpAddressesFromDnsName(hostname, out var hostnameIpList))
            {
                isSameMachine = hostnameIpList.Any(ip => ipList.Any(ip2 => ip2.Equals(ip)));
            }

            return isSameMachine;
        }
    }
}
