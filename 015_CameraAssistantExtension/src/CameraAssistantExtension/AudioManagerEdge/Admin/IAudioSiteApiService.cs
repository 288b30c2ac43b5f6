using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.AudioManagerEdge.Admin.Store.JsonSerialization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraAssistantExtension.AudioManagerEdge.Admin
{
    /// <summary>
    /// Defines the API service for audio site management.
    /// </summary>
    internal interface IAudioSiteApiService
    {
        /// <summary>
        /// Sends a GET request to the specified device.
        /// </summary>
        /// <param name="device">The device to send the request to.</param>
        /// <param name="requestType">The type of the request.</param>
        /// <param name="id">The ID parameter for the request.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the server response.</returns>
        Task<string> SendGetRequestAsync(Device device, string requestType, string id);

        /// <summary>
        /// Retrieves the audio sites for the specified device.
        /// </summary>
        /// <param name="device">The device to retrieve the audio sites from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of audio sites.</returns>
        Task<List<AudioSite>> GetAudioSitesAsync(Device device);

        /// <summary>
        /// Retrieves the audio zones for the specified device.
        /// </summary>
        /// <param name="leaderDevice">The leader device to retrieve the audio zones from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of audio zones.</returns>
        Task<List<AudioZone>> GetAudioZonesAsync(Device leaderDevice);

        /// <summary>
        /// Retrieves the destination configurations for the specified device.
        /// </summary>
        /// <param name="leaderDevice">The leader device to retrieve the destination configurations from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of destination configurations.</returns>
        Task<List<AudioDestinationConfig>> GetDestinationConfigsAsync(Device leaderDevice);

        /// <summary>
        /// Retrieves the source selections for the specified device.
        /// </summary>
        /// <param name="leaderDevice">The leader device to retrieve the source selections from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of source selections.</returns>
        Task<List<AudioSourceSelection>> GetSourceSelectionsAsync(Device leaderDevice);

        /// <summary>
        /// Retrieves the audio sources for the specified device.
        /// </summary>
        /// <param name="leaderDevice">The leader device to retrieve the audio sources from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of audio sources.</returns>
        Task<List<AudioSource>> GetSourcesAsync(Device leaderDevice);

        /// <summary>
        /// Retrieves the full audio site structure for the specified devices.
        /// </summary>
        /// <param name="devices">The devices to retrieve the audio site structure from.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains the list of audio sites with their complete structure.</returns>
        Task<List<AudioSite>> GetFullAudioSiteStructureAsync(IList<Device> devices);
    }
}
