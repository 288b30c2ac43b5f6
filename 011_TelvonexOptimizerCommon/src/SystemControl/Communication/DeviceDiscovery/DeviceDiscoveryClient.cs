using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// Asks a DeviceDiscoveryServer to discover devices and raises NewDeviceInfo for each batch it
    /// sends. The search runs until the token is cancelled (or the server's own time limit).
    /// </summary>
    [Localizable(false)]
    public class DeviceDiscoveryClient : IDeviceDiscoveryClient
    {
        public event EventHandler<NewDeviceInfoEventArgs> NewDeviceInfo;

        public Task SearchAsync(KnownEndpoint knownEndpoint, string filterText, CancellationToken ct = default)
        {
            return SearchAsync(new KnownEndPointService().FindFqidForKnownEndPoint(knownEndpoint, ct), filterText, ct);
        }

        public async Task SearchAsync(FQID endPoint, string filterText, CancellationToken ct = default)
        {
            using (var client = new SimpleMessageClient<DeviceDiscoveryData>(OptimizerMessages.DeviceDiscovery))
            {
                await client.RequestStreamAsync(
                    endPoint,
                    new DeviceDiscoveryData(new DeviceDiscoveryParameters(filterText), null),
                    data => NewDeviceInfo?.Invoke(this, new NewDeviceInfoEventArgs(data.Response.Devices)),
                    ct);
            }
        }
    }
}
