using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.FeatureFlags {
    /// <summary>
    /// Provides methods to manage feature flags on a device.
    /// </summary>
    public interface IFeatureFlagConfiguration {
        /// <summary>
        /// Checks if the device supports feature flags.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is <c>true</c> if the device supports feature flags; otherwise, <c>false</c>.
        /// </returns>
        Task<bool> IsSupportedAsync(CancellationToken ct = default);

        /// <summary>
        /// Retrieves the value of a specified feature flag for the device.
        /// </summary>
        /// <param name="flagName">The name of the feature flag to retrieve.</param>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is the value of the feature flag; returns <c>null</c> if the flag is not set.
        /// </returns>
        Task<bool?> GetAsync(string flagName, CancellationToken ct = default);

        /// <summary>
        /// Sets the value of a specified feature flag for the device.
        /// </summary>
        /// <param name="flagName">The name of the feature flag to set.</param>
        /// <param name="flagValue">The value to set for the feature flag.</param>
        /// <returns>A task that represents the asynchronous operation. No value is returned upon completion.</returns>
        Task SetAsync(string flagName, bool flagValue, CancellationToken ct = default);
    }
}
