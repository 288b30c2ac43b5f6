// Stand-in for the VMS SDK (VideoOS.*): one frame of a live feed: its time, data the receiver may attach and, from a JPEG source, the encoded image. See the README.
using System;

namespace VideoOS.Platform.Live
{
    public class LiveSourceContent : IDisposable
    {
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>Free for the receiver to use.</summary>
        public object CustomData { get; set; }

        /// <summary>The frame as an encoded image (JPEG), for sources that deliver it so.</summary>
        public byte[] Content { get; set; }

        public virtual void Dispose()
        {
        }
    }
}
