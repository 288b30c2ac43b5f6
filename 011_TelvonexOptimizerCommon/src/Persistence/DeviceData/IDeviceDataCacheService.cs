using System;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    /// <summary>
    /// A cache that holds data associated with cameras.
    /// Cache is saved all in one big file when
    ///     <see cref="IDeviceDataCacheService{T}.FlushAsync" />
    /// is called.
    /// </summary>
    public interface IDeviceDataCacheService<T>
    {
        /// <summary>
        /// Name of this cache.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Sets the cached value in memory only; it is written to the store on the next FlushAsync.
        /// </summary>
        void SetData(FQID device, T data);
        /// <summary>
        /// Sets the value and writes the whole cache to the store in a single call.
        /// </summary>
        Task SetAndFlushDataAsync(FQID device, T data);

        Task FlushAsync();
        /// <summary>
        /// Call this before reading, so the entries loaded from the store are available.
        /// </summary>
        Task InitAsync();
        bool TryGetData(FQID device, out IDeviceData<T> data);
        /// <summary>
        /// Returns false when the entry is older than maxAge, judged by TimestampUtc. For example,
        /// with a maxAge of 1 hour, an entry written 2 hours ago is treated as missing.
        /// </summary>
        bool TryGetData(FQID device, TimeSpan maxAge, out IDeviceData<T> data);
    }
}
