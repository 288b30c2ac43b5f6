using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// A device's part of a search is done: the ranges read from it and how many packets they held.
    /// </summary>
    public class MetadataProgressEventArgs : EventArgs
    {
        public MetadataProgressEventArgs(Item device, TimeRangeCollection searchedRanges, int packetCount)
        {
            Device = device;
            SearchedRanges = searchedRanges;
            PacketCount = packetCount;
        }

        public Item Device { get; }

        public TimeRangeCollection SearchedRanges { get; }

        public int PacketCount { get; }
    }
}
