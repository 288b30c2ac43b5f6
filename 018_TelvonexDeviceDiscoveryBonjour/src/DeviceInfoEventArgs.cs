/*
 * Carries one discovered device to the OnDeviceInfo handlers of DiscoverDevices.
 */
using System;

namespace Telvonex.DeviceDiscovery.Bonjour
{
    public class DeviceInfoEventArgs : EventArgs
    {
        public DeviceInfoEventArgs(DiscoveredDevice device)
        {
            Device = device;
        }

        public DiscoveredDevice Device { get; }
    }
}
