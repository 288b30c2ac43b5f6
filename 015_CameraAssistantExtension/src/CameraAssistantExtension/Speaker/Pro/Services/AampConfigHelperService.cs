using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using CameraAssistantExtension.Speaker.Pro.Models;

namespace CameraAssistantExtension.Speaker.Pro.Services
{
    /// <summary>
    /// Reads the Audio Manager Pro server's info, targets, audio files and visual profiles through
    /// the driver's proxy command (sent to a VMS speaker of the server's hardware) and keeps the
    /// files and profiles in the Pro configuration store, where the clients read them.
    /// </summary>
    internal class AampConfigHelperService
    {
        private const string ProxyEndpoint = "api/v1/proxy";

        private readonly IDeviceDriver deviceDriver;
        private readonly IAudioProConfigurationService audioProConfigService;

        public AampConfigHelperService(IDeviceDriver deviceDriver, IAudioProConfigurationService audioProConfigService)
        {
            this.deviceDriver = deviceDriver;
            this.audioProConfigService = audioProConfigService;
        }

        /// <summary>
        /// The server is compatible when it offers the API version this client speaks.
        /// </summary>
        public async Task<(ServerInfoDto ServerInfo, bool IsCompatible)> GetServerInfoAsync()
        {
            var serverInfo = await GetFromServerAsync<ServerInfoDto>(AampApiProxyEndpoint.ServerInfo) ?? new ServerInfoDto();
            return (serverInfo, serverInfo.ApiVersions.Contains(AampApiService.AudioProApiVersion));
        }

        public async Task<List<TargetDto>> GetAllTargetsAsync()
        {
            return await GetFromServerAsync<List<TargetDto>>(AampApiProxyEndpoint.Targets) ?? new List<TargetDto>();
        }

        /// <summary>
        /// Replaces the stored audio files with the server's, marked with the site they belong to.
        /// </summary>
        public async Task UpdateAudioFilesAsync(AampServerModel site)
        {
            var audioFiles = await GetFromServerAsync<List<AudioFileDto>>(AampApiProxyEndpoint.AudioFiles) ?? new List<AudioFileDto>();
            audioProConfigService.AudioFiles = audioFiles.Select(f => new AudioProAudioFile(f.Id, f.Name, site.Id)).ToList();
        }

        /// <summary>
        /// Replaces the stored visual profiles with the server's, marked with the site they belong to.
        /// </summary>
        public async Task UpdateVisualProfilesAsync(AampServerModel site)
        {
            var profiles = await GetFromServerAsync<List<VisualProfileDto>>(AampApiProxyEndpoint.VisualProfiles) ?? new List<VisualProfileDto>();
            audioProConfigService.VisualProfiles = profiles.Select(p => new AudioProVisualProfile(
                p.Id, p.Name, p.Description, p.TextMessage, p.IsDefaultForPaging, p.IsDefaultAndEnabledForPaging, site.Id)).ToList();
        }

        /// <summary>
        /// A driver status other than OK throws <see cref="AampDriverResponseException"/>.
        /// </summary>
        private async Task<T> GetFromServerAsync<T>(AampApiProxyEndpoint endpoint)
        {
            string json = await deviceDriver.SendPostCommandAsync(ProxyEndpoint, JsonConvert.SerializeObject(new AampProxyRequestData(endpoint)));
            var response = JsonConvert.DeserializeObject<AampProxyResponseData>(json);
            response.EnsureSuccessStatusCode(ProxyEndpoint);
            return JsonConvert.DeserializeObject<AampApiResult<T>>(response.Data ?? string.Empty) is AampApiResult<T> result ? result.Data : default;
        }
    }
}
