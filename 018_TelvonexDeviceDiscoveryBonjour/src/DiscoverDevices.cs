/*
 * Finds HTTP and HTTPS services on the local link with DNS-SD over multicast DNS, and reports each
 * responding host once. GetDevicesAsync sends browse queries for both service types every ten
 * seconds; each discovered instance triggers a follow-up query for all its records, and every
 * answer received goes to HandleAnswer. HandleAnswer merges SRV, TXT and address records into one
 * DiscoveredDevice per SRV target host, and once an address is known it hands the device to
 * ReportAsync. ReportAsync works out the local interface addresses, probes two CGI paths and
 * raises OnDeviceInfo. Both maps persist across browse rounds and across calls on the same
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace Telvonex.DeviceDiscovery.Bonjour
{
    /// <summary>
    /// Browses the local network with DNS-SD over multicast DNS for HTTP(S) devices and raises
    /// OnDeviceInfo once per device, after its address is resolved and its APIs are probed.
    /// GetDevicesAsync repeats the browse query until the token is cancelled.
    /// </summary>
    public class DiscoverDevices
    {
        private static readonly DomainName HttpService = new DomainName("_http._tcp");
        private static readonly DomainName HttpsService = new DomainName("_https._tcp");
        /// <summary>
        /// Pause between browse rounds; devices that join late are picked up in the next round.
        /// </summary>
        private static readonly TimeSpan QueryInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Applies to each probe request; with two probes, a device can wait up to about six
        /// seconds before it is reported.
        /// </summary>
        private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Keyed by the SRV target host name, so a host that announces both http and https shares
        /// one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, DiscoveredDevice> devices = new ConcurrentDictionary<string, DiscoveredDevice>();
        /// <summary>
        /// Hosts already handed to ReportAsync; an entry is removed again when reporting fails, so
        /// a later answer retries it.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> reported = new ConcurrentDictionary<string, bool>();

        public event EventHandler<DeviceInfoEventArgs> OnDeviceInfo;

        public async Task GetDevicesAsync(CancellationToken ct)
        {
            using (var multicastService = new MulticastService())
            using (var serviceDiscovery = new ServiceDiscovery(multicastService))
            {
                // The token is captured, so probes started from answers stop along with the
                // browse.
                multicastService.AnswerReceived += (sender, e) => HandleAnswer(e.Message, ct);
                // Asking for all records of the instance brings back its SRV, TXT and address
                // records, which arrive as answers and are handled like any other.
                serviceDiscovery.ServiceInstanceDiscovered += (sender, e) =>
                    multicastService.SendQuery(e.ServiceInstanceName, type: DnsType.ANY);
                // Started only after both handlers are attached, so no early answer is missed.
                multicastService.Start();
                try
                {
                    while (!ct.IsCancellationRequested)
                    {
                        serviceDiscovery.QueryServiceInstances(HttpService);
                        serviceDiscovery.QueryServiceInstances(HttpsService);
                        // Cancelling the token ends the delay with an OperationCanceledException,
                        // which the catch below takes as the normal way out.
                        await Task.Delay(QueryInterval, ct);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // Stopped before the using blocks dispose the services; answers that arrive
                    // after this are no longer handled.
                    multicastService.Stop();
                }
            }
        }

        /// <summary>
        /// Collects the SRV, TXT and address records of the announced instances; a device is
        /// complete once it has a port and an address.
        /// </summary>
        private void HandleAnswer(Message message, CancellationToken ct)
        {
            // Records may come in either section of the message, so both are searched.
            var records = message.Answers.Concat(message.AdditionalRecords).ToList();
            foreach (var srv in records.OfType<SRVRecord>())
            {
                var instance = srv.Name.ToString();
                // Example: "Cam._https._tcp.local" counts as HTTPS; instance names ending in any
                // other service are skipped.
                bool isHttps = instance.EndsWith("." + HttpsService + ".local", StringComparison.OrdinalIgnoreCase);
                if (!isHttps && !instance.EndsWith("." + HttpService + ".local", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // The first label is the instance's own name, which becomes the display name.
                var label = srv.Name.Labels.First();
                // One device per host: its http and https instances are joined.
                var device = devices.GetOrAdd(srv.Target.ToString(), key => new DiscoveredDevice { Id = instance, NiceName = label });
                if (isHttps)
                {
                    device.HttpsPort = srv.Port;
                }
                else
                {
                    device.HttpPort = srv.Port;
                    // Only the http instance takes over Id, so when a host has both, Id ends up as
                    // the http instance name.
                    device.Id = instance;
                }

                foreach (var txt in records.OfType<TXTRecord>().Where(t => t.Name == srv.Name))
                {
                    // Each string is split at its first '=' only, so "a=b=c" maps a to "b=c";
                    // strings without '=' are dropped, and keys are lower-cased before lookup.
                    var values = txt.Strings.Select(s => s.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                        .ToDictionary(p => p[0].ToLowerInvariant(), p => p[1]);
                    // "serial" wins over "sn"; when neither is present, the earlier value is kept.
                    device.SerialNumber = Value(values, "serial", "sn") ?? device.SerialNumber;
                    device.MacAddress = Value(values, "macaddress", "mac") ?? device.MacAddress;
                }
                foreach (var address in records.OfType<AddressRecord>().Where(a => a.Name == srv.Target))
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // A later record of the same family replaces an earlier one, so the last
                        // one listed is kept.
                        device.IpV4Address = address.Address;
                    }
                    else if (address.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        device.IpV6Address = address.Address;
                    }
                }

                // TryAdd makes the report happen once per host, even when several answers complete
                // the device.
                if ((device.IpV4Address != null || device.IpV6Address != null) && reported.TryAdd(srv.Target.ToString(), true))
                {
                    // Not awaited: the probes go on while further answers are handled.
                    ReportAsync(device, ct);
                }
            }
        }

        private async void ReportAsync(DiscoveredDevice device, CancellationToken ct)
        {
            try
            {
                // Each address family gets its own local address; a family the device lacks stays
                // null.
                device.IpV4NetworkInterfaceAddress = LocalAddressTowards(device.IpV4Address);
                device.IpV6NetworkInterfaceAddress = LocalAddressTowards(device.IpV6Address);
                device.VapixApi = await ProbeApisAsync(device, ct);
                OnDeviceInfo?.Invoke(this, new DeviceInfoEventArgs(device));
            }
            catch (Exception)
            {
                // A device that vanished while probed is left out; the next query finds it again.
                reported.TryRemove(devices.FirstOrDefault(d => d.Value == device).Key ?? string.Empty, out _);
            }
        }

        /// <summary>
        /// The local address the system routes to the device from (no packet is sent).
        /// </summary>
        private static IPAddress LocalAddressTowards(IPAddress remote)
        {
            if (remote == null)
            {
                return null;
            }
            using (var socket = new Socket(remote.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                // Connecting a UDP socket sends nothing; it only makes the system choose the route
                // and local endpoint for that destination.
                socket.Connect(remote, 9);
                return ((IPEndPoint)socket.LocalEndPoint).Address;
            }
        }

        private static async Task<VapixApiType> ProbeApisAsync(DiscoveredDevice device, CancellationToken ct)
        {
            // At least one address is set, because ReportAsync starts only once an address is
            // known; IPv4 is preferred.
            var address = device.IpV4Address ?? device.IpV6Address;
            // HTTP is probed when an http port is known, otherwise HTTPS, so a device seen only
            // through https is probed there.
            var baseUri = device.HttpPort > 0
                ? new UriBuilder(Uri.UriSchemeHttp, address.ToString(), device.HttpPort).Uri
                : new UriBuilder(Uri.UriSchemeHttps, address.ToString(), device.HttpsPort).Uri;
            var result = VapixApiType.None;
            using (var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true })
            using (var client = new HttpClient(handler) { Timeout = ProbeTimeout })
            {
                // The probes run one after the other, each bounded by ProbeTimeout.
                if (await AnswersAsync(client, new Uri(baseUri, "telvonex-cgi/param.cgi"), ct))
                {
                    result |= VapixApiType.Device;
                }
                if (await AnswersAsync(client, new Uri(baseUri, "telvonex-cgi/apidiscovery.cgi"), ct))
                {
                    result |= VapixApiType.BasicDevice;
                }
            }
            return result;
        }

        /// <summary>
        /// A path the device serves answers with anything but 404, also when it asks for a login.
        /// </summary>
        private static async Task<bool> AnswersAsync(HttpClient client, Uri uri, CancellationToken ct)
        {
            // When the caller's token is cancelled, the exception is not caught here, and
            // ReportAsync then drops the host from reported.
            try
            {
                using (var response = await client.GetAsync(uri, ct))
                {
                    // A 401 or 500 still counts as present; only 404 means the API is missing.
                    return response.StatusCode != HttpStatusCode.NotFound;
                }
            }
            catch (HttpRequestException)
            {
                // A refused or unreachable connection counts as absent.
                return false;
            }
            catch (TaskCanceledException) when (!ct.IsCancellationRequested)
            {
                // No answer within the probe timeout.
                return false;
            }
        }

        private static string Value(Dictionary<string, string> values, params string[] keys)
        {
            // Keys are tried in order and the first present value wins; when none is present, the
            // result is null.
            return keys.Select(k => values.TryGetValue(k, out var v) ? v : null).FirstOrDefault(v => v != null);
        }
    }
}
