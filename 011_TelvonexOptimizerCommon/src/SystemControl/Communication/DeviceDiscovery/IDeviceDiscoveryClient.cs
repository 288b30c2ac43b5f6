/*
 * Searches for devices at an endpoint, given either as a KnownEndpoint value or as a platform FQID
 * and filtered by text. Results arrive through the NewDeviceInfo event; the returned Task only
 * signals completion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    public interface IDeviceDiscoveryClient
    {
        event EventHandler<NewDeviceInfoEventArgs> NewDeviceInfo;
        Task SearchAsync(
            KnownEndpoint knownEndpoint,
            string filterText,
            CancellationToken ct = default);
        Task SearchAsync(
            FQID endPoint,
            string filterText,
            CancellationToken ct = default);
    }
}
