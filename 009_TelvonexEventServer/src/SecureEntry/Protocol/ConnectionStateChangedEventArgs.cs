/*
 * Event data carrying a single flag that tells whether the connection is now up or down.
 */
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
