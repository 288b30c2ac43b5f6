using System;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// The devices of a folder the tree has just loaded.
    /// </summary>
    internal class LoadedDevicesEventArgs : EventArgs
    {
        public LoadedDevicesEventArgs(IEnumerable<Device> devices)
        {
            Devices = devices;
        }

        public IEnumerable<Device> Devices { get; }
    }
}
