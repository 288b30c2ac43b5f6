// Stand-in for the VMS SDK (VideoOS.*): what a view item shows in playback: the device, the time of the frame shown and of the frames
// before and after it (MessageId.SmartClient.PlaybackDeviceInformation). See the README.
using System;

namespace VideoOS.Platform.Messaging
{
    public class PlaybackTimeInformationData
    {
        public FQID Item { get; set; }
        public DateTime CurrentTime { get; set; }
        public DateTime NextTime { get; set; }
        public DateTime PreviousTime { get; set; }
    }
}
