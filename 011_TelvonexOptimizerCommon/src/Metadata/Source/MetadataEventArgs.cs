using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// One metadata packet read from a device: its time (UTC), its XML text and the cookie of the
    /// search.
    /// </summary>
    public class MetadataEventArgs : EventArgs
    {
        public MetadataEventArgs(Item device, DateTime timestamp, string metadata, object cookie)
        {
            Device = device;
            Timestamp = timestamp;
            Metadata = metadata;
            Cookie = cookie;
        }

        public Item Device { get; }

        public DateTime Timestamp { get; }

        public string Metadata { get; }

        public object Cookie { get; }
    }
}
