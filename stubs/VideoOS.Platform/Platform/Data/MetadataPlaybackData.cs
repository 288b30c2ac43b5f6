// Stand-in for the VMS SDK (VideoOS.*): one recorded metadata packet of a metadata device, the time it was
// recorded (UTC) and its XML text. See the README.
using System;

namespace VideoOS.Platform.Data
{
    public class MetadataPlaybackData
    {
        public MetadataPlaybackData(DateTime dateTime, string metadata)
        {
            DateTime = dateTime;
            Metadata = metadata;
        }

        public DateTime DateTime { get; }

        public string Metadata { get; }
    }
}
