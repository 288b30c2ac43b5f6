// Stand-in for the VMS SDK (VideoOS.*): connects an access-control system; the plug-in reports its connection state to the VMS. See the README.
using System;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACConnectionManager
    {
        /// <summary>Raised with true when the system is connected, false when the connection is lost.</summary>
        public event EventHandler<bool> ACSystemConnectionStateChanged;

        public abstract void Connect();
        public abstract void Disconnect();

        protected void FireACSystemConnectionStateChanged(bool isConnected)
        {
            ACSystemConnectionStateChanged?.Invoke(this, isConnected);
        }
    }
}
