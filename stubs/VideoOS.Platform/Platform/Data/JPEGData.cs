// Stand-in for the VMS SDK (VideoOS.*): one recorded frame of a camera as JPEG bytes and its time. See the README.
using System;

namespace VideoOS.Platform.Data
{
    public class JPEGData
    {
        public JPEGData(DateTime dateTime, byte[] bytes)
        {
            DateTime = dateTime;
            Bytes = bytes;
        }

        /// <summary>The time of the frame (UTC).</summary>
        public DateTime DateTime { get; }

        public byte[] Bytes { get; }
    }
}
