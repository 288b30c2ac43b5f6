/*
 * Finds the consolidated metadata producer by name among the device's producers and reads or sets
 * its channels. Every call lists the producers again, so nothing is cached between calls and each
 * answer reflects the device at that moment.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;
using Telvonex.OptimizerCommon.Vapix.Metadata;

namespace Telvonex.SearchAgents.Configuration
{
    /// <summary>
    /// Consolidated metadata through the device's metadata producer configuration: supported when
    /// the device has the producer, enabled when it runs on a video channel.
    /// </summary>
    public class ConsolidatedMetadataConfiguration : IConsolidatedMetadataConfiguration
    {
        private readonly IMetadataProducerConfiguration metadataProducerConfiguration;

        public ConsolidatedMetadataConfiguration(IApiDiscoveryService apiDiscoveryService)
        {
            metadataProducerConfiguration = new MetadataProducerConfiguration(apiDiscoveryService);
        }

        public async Task<bool> IsSupportedAsync(CancellationToken ct = default)
        {
            // The API check runs first, and the producer list is only requested when the API is
            // listed.
            return await metadataProducerConfiguration.IsSupportedAsync(ct) && await GetProducerAsync(ct) != null;
        }

        public async Task<bool> IsEnabledAsync(CancellationToken ct = default)
        {
            MetadataProducer producer = await GetProducerAsync(ct);
            // One enabled channel is enough; a producer with no channels counts as disabled.
            return producer != null && producer.VideoChannels.Any(c => c.Enabled);
        }

        public async Task ConfigureAsync(bool enable, CancellationToken ct = default)
        {
            // Reads, changes and writes back: the current channel list is fetched, every channel
            // is set to the same state and the whole list is sent back. When the producer is
            // missing, the call throws NotSupportedException before anything is sent.
            MetadataProducer producer = await GetProducerAsync(ct) ?? throw new System.NotSupportedException("The device has no consolidated metadata producer.");
            producer.VideoChannels.ForEach(c => c.Enabled = enable);
            await metadataProducerConfiguration.SetAsync(producer, ct);
        }

        private async Task<MetadataProducer> GetProducerAsync(CancellationToken ct)
        {
            // Sample frames are not asked for, so this takes a single request to the device.
            return (await metadataProducerConfiguration.ListAsync(false, ct))
                .FirstOrDefault(p => p.Name == MetadataVideoObjectSource.ConsolidatedMetadataSource);
        }
    }
}
