// Stand-in for the VMS SDK (VideoOS.*): the answer of the recording server for one device of a manual recording start or stop
// (ResultCode 0 is success). See the README.
using System;

namespace VideoOS.Platform.SDK.Proxy.RecorderServices
{
    public class ManualRecordingResult
    {
        public Guid DeviceId { get; set; }
        public int ResultCode { get; set; }
        public string Message { get; set; }
    }
}
