using System.Collections.Generic;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// The time ranges a reader has read, per device.
    /// </summary>
    public class SearchedRangeCollection : Dictionary<DeviceId, TimeRangeCollection>
    {
        public TimeRangeCollection GetRanges(DeviceId deviceId)
        {
            if (!TryGetValue(deviceId, out TimeRangeCollection ranges))
            {
                ranges = new TimeRangeCollection();
                this[deviceId] = ranges;
            }

            return ranges;
        }
    }
}
