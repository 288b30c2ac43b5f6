// Stand-in for the VMS SDK (VideoOS.*): one event the Event Server recorded (when, and its message). See the README.
using System;

namespace VideoOS.Platform.Proxy.Alarm
{
    public class EventLine
    {
        public Guid Id { get; set; }

        /// <summary>When the event happened (UTC).</summary>
        public DateTime Timestamp { get; set; }

        public string Message { get; set; }

        public string SourceName { get; set; }
    }
}
