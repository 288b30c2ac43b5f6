/*
 * Maps each registered audio group to a VAPIX service object and forwards volume, clip and
 * zone-peer requests to that group's service. RegisterAudioGroup must run for a group before any
 * per-group call, because the other members read the map by indexer and a missing group throws
 * KeyNotFoundException. Zones get a ZoneVapixService and all other groups a plain
 * AudioGroupVapixService, so zone-only operations do nothing for other groups. Error events from
 * the registered services are funnelled into one OnErrorOccurred event.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common
{
    public class AudioGroupController
    {
        public event EventHandler OnErrorOccurred;
        /// <summary>
        /// Holds one service per group, keyed by the AudioGroup using its own equality.
        /// </summary>
        private readonly Dictionary<AudioGroup, AudioGroupVapixService> services = new Dictionary<AudioGroup, AudioGroupVapixService>();
        public AudioGroupController() {}

        public async Task AdjustVolumeAsync(AudioGroup audioGroup, List<FQID> speakers)
        {
            await this.services[audioGroup].AdjustVolumeAsync(audioGroup.Volume, speakers);
        }
        public async Task<bool> CreateZoneAsync(AudioGroup audioGroup)
        {
            // A non-zone group has no zone to create, so it reports false without calling any
            // device.
            if (this.services[audioGroup] is ZoneVapixService zoneService)
            {
                return await zoneService.CreateZoneAsync();
            }
            return false;
        }
        /// <summary>
        /// Disposes every registered service but leaves the map filled.
        /// </summary>
        public void Dispose()
        {
            foreach (AudioGroupVapixService service in this.services.Values)
            {
                service.Dispose();
            }
        }
        public async Task<int> GetCurrentVolumeAsync(AudioGroup audioGroup)
        {
            return await this.services[audioGroup].GetVolumeForSpeakerAsync(audioGroup.Id);
        }

        public async Task<MediaClip[]> ListClipsOnSpeakersAsync(AudioGroup audioGroup, List<FQID> speakers, CancellationToken ct = default, bool includeClipsOnAnySpeaker = false)
        {
            return await this.services[audioGroup].ListClipsOnSpeakersAsync(speakers, ct, includeClipsOnAnySpeaker);
        }
        public void RegisterAudioGroup(AudioGroup audioGroupIn)
        {
            if (audioGroupIn != null)
            {
                // Registering the same group again replaces its service with a new one.
                this.services[audioGroupIn] = audioGroupIn switch
                {
                    Zone zone => new ZoneVapixService(zone),
                    _ => new AudioGroupVapixService()
                };
                this.services[audioGroupIn].OnErrorOccurred += AudioVapixService_OnErrorOccurred;
            }
        }
        public async Task RemoveAllPeersAsync(AudioGroup audioGroup)
        {
            if (this.services[audioGroup] is ZoneVapixService zoneService)
            {
                await zoneService.RemoveAllPeersAsync();
            }
        }

        public async Task RemoveClipOnSpeakersAsync(AudioGroup audioGroup, List<FQID> speakers, MediaClip clip)
        {
            await this.services[audioGroup].RemoveClipOnSpeakersAsync(clip, speakers);
        }

        public async Task TryRemoveAllUnknownPeersAsync(AudioGroup audioGroup)
        {
            // This is a static call, so it also works for groups that were never registered here.
            await ZoneVapixService.TryRemoveAllUnknownPeersAsync(audioGroup);
        }

        public async Task TryRemoveAllUnknownPeersAsync(List<AudioGroup> audioGroups)
        {
            foreach (AudioGroup audioGroup in audioGroups)
            {
                // Each group is awaited before the next starts, so groups are handled one at a
                // time in list order.
                await TryRemoveAllUnknownPeersAsync(audioGroup);
            }
        }

        public Task UploadClipOnSpeakersAsync(AudioGroup audioGroup, List<FQID> speakers, string directory, string clipName)
        {
            // Returns the service's task directly instead of awaiting it here.
            return this.services[audioGroup].UploadClipOnSpeakersAsync(directory, clipName, speakers);
        }


        private void AudioVapixService_OnErrorOccurred(object sender, EventArgs e)
        {
            // The sender is passed on only if it is an AudioException; any other sender reaches
            // subscribers as null.
            AudioException audioException = sender as AudioException;
            OnErrorOccurred?.Invoke(audioException, e);
        }
    }
}
