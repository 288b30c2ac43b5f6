using Telvonex.OptimizerCommon.Network;

using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.ApiDiscovery {
    /// <summary>
    /// Provides methods to discover and verify support for specific APIs on a device.
    /// </summary>
    /// <remarks>
    /// The <see cref="IApiDiscoveryService"/> interface is used to interact with a device's API discovery service,
    /// allowing users to check if a specific API is supported by the device. This is particularly useful for
    /// determining the capabilities of a device before attempting to use its API endpoints.
    /// </remarks>
    public interface IApiDiscoveryService {
        /// <summary>
        /// The driver whose device is queried; one service instance serves one device.
        /// </summary>
        IDeviceDriver DeviceDriver { get; }

        /// <summary>
        /// minVersion and maxVersion are optional bounds, and leaving either null leaves that side
        /// of the range open.
        /// </summary>
        Task<bool> GetApiSupportAsync(string apiId, string minVersion = null, string maxVersion = null, CancellationToken ct = default);
    }
}
