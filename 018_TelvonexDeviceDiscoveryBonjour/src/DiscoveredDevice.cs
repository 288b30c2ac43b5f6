using System.Net;

namespace Telvonex.DeviceDiscovery.Bonjour
{
    /// <summary>
    /// A device found by DNS-SD: its service instance, addresses, ports, the TXT values it
    /// announces, the local interface address it was reached from and the APIs it answers.
    /// </summary>
    public class DiscoveredDevice
    {
        /// <summary>The service instance name, e.g. "Entrance camera._http._tcp.local".</summary>
        public string Id { get; internal set; }
        /// <summary>The instance label, e.g. "Entrance camera".</summary>
        public string NiceName { get; internal set; }
        public IPAddress IpV4Address { get; internal set; }
        public IPAddress IpV6Address { get; internal set; }
        /// <summary>The port of the _http._tcp service, 0 when not announced.</summary>
        public int HttpPort { get; internal set; }
        /// <summary>The port of the _https._tcp service, 0 when not announced.</summary>
        public int HttpsPort { get; internal set; }
        /// <summary>The TXT value "serial" (or "sn").</summary>
        public string SerialNumber { get; internal set; }
        /// <summary>The TXT value "macaddress" (or "mac").</summary>
        public string MacAddress { get; internal set; }
        public IPAddress IpV4NetworkInterfaceAddress { get; internal set; }
        public IPAddress IpV6NetworkInterfaceAddress { get; internal set; }
        public VapixApiType VapixApi { get; internal set; }
    }
}
