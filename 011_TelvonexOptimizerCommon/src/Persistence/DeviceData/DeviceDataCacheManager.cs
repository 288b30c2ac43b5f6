using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// The device data caches the parts share.
    /// </summary>
    public static class DeviceDataCacheManager
    {
        /// <summary>
        /// Each camera's metadata set-up.
        /// </summary>
        public static IDeviceDataCacheService<MetadataConfiguration> MetadataInfo { get; } = new DeviceDataCacheService<MetadataConfiguration>("MetadataInfo");
    }
}
