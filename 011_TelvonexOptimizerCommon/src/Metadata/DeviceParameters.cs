using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    /// <summary>
    /// One metadata device of a search and the time ranges to read from it.
    /// </summary>
    public class DeviceParameters
    {
        public DeviceParameters(Item device, TimeRangeCollection timeRanges)
        {
            Device = device;
            DeviceId = new DeviceId(device);
            TimeRanges = timeRanges;
        }

        public Item Device { get; }

        public DeviceId DeviceId { get; }

        public TimeRangeCollection TimeRanges { get; }
    }
}
