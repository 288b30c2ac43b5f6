// Stand-in for the VMS SDK (VideoOS.*): whether a manual recording of one device runs. See the README.
using System;

namespace VideoOS.Platform.SDK.Proxy.RecorderServices
{
    public class ManualRecordingInfo
    {
        public Guid DeviceId { get; set; }
        public bool IsManualRecording { get; set; }
    }
}
