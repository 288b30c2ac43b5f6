using System;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Raised when the connection to the event server is lost or comes back.
    /// </summary>
    public class ConnectionStatusChangeEventArgs : EventArgs
    {
        public ConnectionStatusChangeEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
