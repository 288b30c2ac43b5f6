using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    /// <summary>
    /// Answers device discovery requests until disposed.
    /// </summary>
    public interface IDeviceDiscoveryServer : IDisposable
    {
    }
}
