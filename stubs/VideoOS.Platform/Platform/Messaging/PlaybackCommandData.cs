// Stand-in for the VMS SDK (VideoOS.*): a playback command (MessageId.SmartClient.PlaybackCommand): the command (a PlaybackCommand text),
// the time to go to and the speed. See the README.
using System;

namespace VideoOS.Platform.Messaging
{
    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }
        public double Speed { get; set; }
    }
}
