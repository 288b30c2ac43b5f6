using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.Metadata {
    /// <summary>
    /// Manages metadata producers on a device; call IsSupportedAsync first, since the other calls
    /// assume the device supports producers.
    /// </summary>
    public interface IMetadataProducerConfiguration {
        /// <summary>
        /// Checks if the device supports metadata producers.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is <c>true</c> if the device supports metadata producers; otherwise, <c>false</c>.
        /// </returns>
        Task<bool> IsSupportedAsync(CancellationToken ct = default);

        /// <summary>
        /// Retrieves the available metadata producers.
        /// </summary>
        /// <param name="includeSampleFrame">
        /// If set to <c>true</c>, it includes the sample frame of the metadata producer in the result,
        /// allowing for adjustments of toggles for the zone rendering.
        /// </param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// The task result contains a list of available metadata producers.
        /// </returns>
        Task<List<MetadataProducer>> ListAsync(bool includeSampleFrame, CancellationToken ct = default);

        /// <summary>
        /// Sets the metadata producer according to the provided configuration.
        /// </summary>
        /// <param name="metadataProducer">The metadata producer to set.</param>
        /// <returns>A task that represents the asynchronous operation. No value is returned upon completion.</returns>
        Task SetAsync(MetadataProducer metadataProducer, CancellationToken ct = default);
    }
}
