/*
 * Wraps the device's analytics metadata configuration CGI: support is checked through API
 * discovery, while listing and enabling go as JSON requests through the device driver the
 * discovery service holds. ListAsync sends one request for the producers and, only when a sample
 * frame is wanted and at least one producer exists, a second one for the sample frames of all of
 * them, which are matched back to the producers by name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.Vapix.ApiDiscovery;

namespace Telvonex.OptimizerCommon.Vapix.Metadata
{
    /// <summary>
    /// The device's metadata producers (analytics metadata configuration API): which there are, on
    /// which video channels they are enabled, and a sample frame of what each produces.
    /// </summary>
    [Localizable(false)]
    public class MetadataProducerConfiguration : IMetadataProducerConfiguration
    {
        public const string ApiId = "analytics-metadata-config";
        private const string Path = "telvonex-cgi/analyticsmetadataconfig.cgi";
        private const string ApiVersion = "1.0";

        private readonly IApiDiscoveryService apiDiscoveryService;

        public MetadataProducerConfiguration(IApiDiscoveryService apiDiscoveryService)
        {
            this.apiDiscoveryService = apiDiscoveryService;
        }

        /// <summary>
        /// No version bounds are given, so any listed version of the API counts as supported.
        /// </summary>
        public Task<bool> IsSupportedAsync(CancellationToken ct = default)
        {
            return apiDiscoveryService.GetApiSupportAsync(ApiId, ct: ct);
        }

        public async Task<List<MetadataProducer>> ListAsync(bool includeSampleFrame, CancellationToken ct = default)
        {
            // An empty params object is sent, and an answer without producers gives an empty list.
            JToken data = await JsonApiRequest.SendAsync(apiDiscoveryService.DeviceDriver, Path, ApiVersion, "listProducers", new JObject(), ct);
            List<MetadataProducer> producers = (data?["producers"] ?? new JArray()).Select(p => p.ToObject<MetadataProducer>()).ToList();

            // With no producers the second request is skipped, so a request with an empty
            // producers array is never sent.
            if (includeSampleFrame && producers.Any())
            {
                JToken samples = await JsonApiRequest.SendAsync(apiDiscoveryService.DeviceDriver, Path, ApiVersion, "getSupportedMetadata",
                    new JObject { ["producers"] = new JArray(producers.Select(p => p.Name)) }, ct);
                foreach (JToken sample in samples?["producers"] ?? new JArray())
                {
                    // A sample whose name is not among the listed producers is dropped; when names
                    // repeat, only the first producer with that name gets the frame.
                    MetadataProducer producer = producers.FirstOrDefault(p => p.Name == (string)sample["name"]);
                    if (producer != null)
                    {
                        producer.SampleFrameXML = (string)sample["sampleFrameXML"];
                    }
                }
            }

            return producers;
        }

        public Task SetAsync(MetadataProducer metadataProducer, CancellationToken ct = default)
        {
            // Only the name and the channel list are sent, not the sample frame; a channel missing
            // from VideoChannels is not part of the request.
            var producer = new JObject
            {
                ["name"] = metadataProducer.Name,
                ["videochannels"] = JArray.FromObject(metadataProducer.VideoChannels)
            };
            // The answer's data is discarded, but an error in the answer still surfaces as a
            // JsonResponseException from the returned task.
            return JsonApiRequest.SendAsync(apiDiscoveryService.DeviceDriver, Path, ApiVersion, "setEnabledProducers",
                new JObject { ["producers"] = new JArray(producer) }, ct);
        }
    }
}
