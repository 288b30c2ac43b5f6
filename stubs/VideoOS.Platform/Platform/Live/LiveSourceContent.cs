// Stand-in for the VMS SDK (VideoOS.*): the base of one frame of a live feed: its time and data the receiver may attach. See the README.
using System;

namespace VideoOS.Platform.Live
{
    public abstract class LiveSourceContent : IDisposable
    {
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>Free for the receiver to use.</summary>
        public object CustomData { get; set; }

        public abstract void Dispose();
    }
}
