/*
 * Declares asynchronous calls to an audio edge device's site API. These cover a raw request, an
 * API version query and a batched payload, and each returns a string or a success flag. Five typed
 * request methods share the same parameters: a leader device, API version, method, JSON body and
 * id. They differ only in which deserialized list they return. Higher-level calls read the full
 * site from a list of speakers, or set up a paging source for one zone of a site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Util;
using JsonDeserialization = CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi.JsonDeserialization;


namespace CameraAssistantExtension.Speaker.AudioEdge.AudioSiteApi
{
    internal interface IAudioSiteApiService
    {
        Task<string> SendRequestAsync(Device device, string path, string method, string jsonData);

        Task<string> GetSiteApiVersionAsync(Device device);

        /// <summary>
        /// The id parameter is optional and defaults to null.
        /// </summary>
        Task<bool> RequestBatchAsync(Device device, string apiVersion, string payload, string id = null);

        Task<List<JsonDeserialization.AudioZone>> RequestZonesAsync(
            Device leaderDevice,
            string apiVersion,
            string method,
            string json,
            string id);

        Task<List<JsonDeserialization.AudioDevice>> RequestAudioDevicesAsync(
            Device leaderDevice,
            string apiVersion,
            string method,
            string json,
            string id);

        Task<List<JsonDeserialization.AudioDestinationConfig>> RequestDestinationConfigsAsync(
            Device leaderDevice,
            string apiVersion,
            string method,
            string json,
            string id);

        Task<List<JsonDeserialization.AudioSourceSelection>> RequestSourceSelectionsAsync(
            Device leaderDevice,
            string apiVersion,
            string method,
            string json,
            string id);

        Task<List<JsonDeserialization.AudioSource>> RequestSourcesAsync(
            Device leaderDevice,
            string apiVersion,
            string method,
            string json,
            string id);

        Task<List<AudioSiteItem>> GetFullSiteAsync(IList<Device> speakers);

        Task<bool> SetupPagingSourceForZoneAsync(IList<Device> serverSpeakers, AudioSiteItem site, AudioEdgeZone zone);
    }
}
