/*
 * Collects data from a list of devices asynchronously under a cancellation token; permissions can
 * be checked separately first.
 */
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceDiagnostics
{
    internal interface IDeviceDataCollectionService
    {
        bool CheckPermissions();
        Task StartAsync(IList<Device> deviceList, CancellationToken ct);
    }
}
