/*
 * Declares asynchronous reads of audio site data from devices. One call returns raw response text.
 * The others return lists of the deserialized types, each built from a single speaker or leader
 * device.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi.JsonDeserialization;

namespace CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi
{
    internal interface IAudioSiteApiService
    {
        /// <summary>
        /// Unlike the other members, this yields the response as an unparsed string rather than
        /// typed objects.
        /// </summary>
        Task<string> SendGetRequestAsync(Device device, string requestType, string id);

        Task<List<AudioSite>> GetAudioSitesAsync(Device speaker);

        Task<List<AudioZone>> GetAudioZonesAsync(Device leader);
        
        Task<List<AudioDestinationConfig>> GetDestinationConfigsAsync(Device leader);
        
        Task<List<AudioSourceSelection>> GetSourceSelectionsAsync(Device leader);

        Task<List<AudioSource>> GetSourcesAsync(Device leader);

        /// <summary>
        /// This is the only member that takes several devices instead of one.
        /// </summary>
        Task<List<AudioSiteItem>> GetFullSiteAsync(System.Collections.Generic.IList<Device> speakers);
    }
}
