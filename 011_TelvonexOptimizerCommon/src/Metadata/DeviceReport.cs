using System.ComponentModel;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// What a search found on one metadata device: matches, whether the metadata held events and
    /// analytics, the ranges searched and those that held data.
    /// </summary>
    public class DeviceReport
    {
        public DeviceReport()
        {
        }

        public DeviceReport(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public int MatchCount { get; set; }

        public bool FoundEvents { get; set; }

        public bool FoundAnalytics { get; set; }

        public bool HasConsolidatedMetadata { get; set; }

        public ObjectAttribute DetectedObjectAttributes { get; set; }

        public long ObjectCount { get; set; }

        public TimeRangeCollection SearchedRanges { get; set; } = new TimeRangeCollection();

        public TimeRangeCollection DataRanges { get; set; } = new TimeRangeCollection();

        [Localizable(false)]
        public override string ToString()
        {
            return $"{Name}: {MatchCount} matches, events: {FoundEvents}, analytics: {FoundAnalytics}, searched: [{SearchedRanges}]";
        }
    }
}
