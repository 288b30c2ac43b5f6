using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// What a metadata search reads: the metadata devices, each with the time ranges to search, the
    /// order (newest first unless AscendingOrder) and the session id handed back with every match.
    /// </summary>
    public class SearchParameters
    {
        public SearchParameters(IEnumerable<Item> devices, TimeRange timeRange, bool ascendingOrder = false, Guid sessionId = default(Guid))
        {
            DeviceParameters = devices.Select(d => new DeviceParameters(d, new TimeRangeCollection(new[] { timeRange }))).ToList();
            TimeRange = timeRange;
            AscendingOrder = ascendingOrder;
            SessionId = sessionId;
        }

        public List<DeviceParameters> DeviceParameters { get; }

        public TimeRange TimeRange { get; }

        public bool AscendingOrder { get; }

        public Guid SessionId { get; }
    }
}
