/*
 * Bit flags for device tree root nodes; values combine, e.g. cameras plus speakers is 1 | 2 = 3.
 */
using System;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    [Flags]
    public enum RootNodeType
    {
        None = 0,
        TelvonexCameras = 1 << 0,
        TelvonexSpeakers = 1 << 1,
        TelvonexDedicatedSpeakers = 1 << 2,
        TelvonexOutputDevices = 1 << 3
    }
}
