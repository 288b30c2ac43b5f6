using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.PtzAutotracking {
    /// <summary>
    /// PTZ autotracking control; check IsSupportedAsync before the other calls, because they assume
    /// the device has the autotracking module.
    /// </summary>
    public interface IAutotrackingConfiguration {
        /// <summary>
        /// Checks if the device supports ptz autotracking.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is <c>true</c> if the device supports ptz autotracking; otherwise, <c>false</c>.
        /// </returns>
        Task<bool> IsSupportedAsync(CancellationToken ct);

        /// <summary>
        /// Sets the target for the autotracking module.
        /// </summary>
        /// <param name="targetId">The ID of the target to track.</param>
        /// <returns>A task that represents the asynchronous operation. No value is returned upon completion.</returns>
        Task SetTargetAsync(int targetId, CancellationToken ct = default);

        /// <summary>
        /// Retrieves the current state of the autotracking feature.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is <c>true</c> if the autotracking feature is enabled; otherwise, <c>false</c>.
        /// </returns>
        Task<bool> GetStateAsync(CancellationToken ct = default);

        /// <summary>
        /// Enables or disables the autotracking feature.
        /// </summary>
        /// <param name="enable">
        /// A boolean value indicating whether to enable or disable autotracking. 
        /// </param>
        /// <returns>A task that represents the asynchronous operation. No value is returned upon completion.</returns>
        Task SetStateAsync(bool enable, CancellationToken ct = default);
    }
}
