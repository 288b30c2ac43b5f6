using System;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using System.Collections.Generic;
using System.Linq;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Client.SpeakerCommunication
{
    /// <summary>
    /// The SpeakerCommunicationService will communicate with the Edge Database in order to fetch all zones from it. The object received from 
    /// that fetch will then be converted to an AudioGroup without the Unique ID and other data not needed for the Speaker plugin.
    /// From an AudioGroup, one or several Zones are created, which is what the Speaker plugin uses.
    /// </summary>
    internal class SpeakerCommunicationService : ISpeakerCommunicationService
    {
        /// <summary>
        /// Method <c>GetAllZones</c> will fetch all zones and return them as a list of AudioGroups
        /// </summary>
        public List<AudioGroup> GetAllZones()
        {
            var audioGroups = new List<AudioGroup>();

            var audioEdgeConfigurationService = new AudioEdgeConfigurationService();
            // The edge mode flag decides the single source; edge zones and per-server groups are
            // never merged.
            bool audioEdgeMode = audioEdgeConfigurationService.GetAudioEdgeMode();
            if (audioEdgeMode)
            {
                IList<AudioEdgeZone> audioEdgeZones = audioEdgeConfigurationService.GetAllZones();
                audioGroups.AddRange(CreateAudioGroupsFromEdgeZones(audioEdgeZones));
            }
            else
            {
                audioGroups.AddRange(SpeakerHelper.GetAudioGroupsFromAllServers());
            }

            return audioGroups;
        }

        /// <summary>
        /// Method <c>GetZone</c> will fetch all zones and return them as a list of AudioGroups, with the requested zone ID
        /// </summary>
        /// <param name="zoneId">An ID in string format to the zone that is being searched for</param>
        public AudioGroup GetZone(string zoneId)
        {
            IList<AudioEdgeZone> audioEdgeZones = new List<AudioEdgeZone>();
            try
            {
                // Fetch all zones from DB, then filter out the zone we're looking for
                var edgeConfigService = new AudioEdgeConfigurationService();
                // Matches on the raw string id, so casing or formatting differences between
                // callers and stored ids cause a miss.
                var zone = edgeConfigService.GetAllZones().FirstOrDefault(z => z.Id == zoneId);
                if (zone != null)
                {
                    audioEdgeZones.Add(zone);
                }
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Error fetching zone from database.", e);
            }

            // An empty list here, from no match, a missing paging source or a store exception,
            // makes this return null.
            return CreateAudioGroupsFromEdgeZones(audioEdgeZones).FirstOrDefault();
        }

        /// <summary>
        /// Method <c>CreateAudioGroupsFromEdgeZones</c> takes a list of AudioEdgeZone objects, and converts them to AudioGroups
        /// </summary>
        /// <param name="zones">A list of AudioEdgeZone objects</param>
        private List<AudioGroup> CreateAudioGroupsFromEdgeZones(IList<AudioEdgeZone> zones)
        {
            var edgeConfigService = new AudioEdgeConfigurationService();

            var audioGroups = new List<AudioGroup>();
            // A store exception stops the loop, returning only the groups built before it instead
            // of throwing.
            try
            {
                foreach (var zone in zones)
                {
                    // Each group gets a fresh FQID, so group ids differ between calls and cannot
                    // be compared across fetches.
                    var audioGroup = new AudioGroup
                    {
                        Id = new FQID(), // General id for the audio group
                        Name = zone.Name // General name for the audio group
                    };

                    var fqidCameras = new List<FQID>();
                    // Each camera id is expected as a Guid string; Guid.Parse throws
                    // FormatException on anything else, and that is not caught below.
                    var audioCameras = edgeConfigService.GetCamerasForZone(zone);
                    foreach (var cameraId in audioCameras)
                    {
                        var camera = Configuration.Instance.GetItem(Guid.Parse(cameraId),
                            Kind.Camera);
                        // Cameras no longer present in the configuration are dropped silently
                        // instead of failing the whole zone.
                        if (camera != null)
                        {
                            fqidCameras.Add(camera.FQID);
                        }
                    }

                    // Get the PagingSourceItem for proper FQID for the leader device.
                    var audioEdgeZoneService = new AudioEdgeZoneService();
                    // Zones without a paging source item are skipped entirely, so the result can
                    // hold fewer groups than zones.
                    var speaker = audioEdgeZoneService.GetPagingSourceItem(zone);
                    if (speaker != null)
                    {
                        var zoneWithFqids = new Zone
                        {
                            Leader = speaker.FQID, // FQID of the leader object that will be sent to Speaker if device group is selected
                            IdGuid = Guid.Parse(zone.Id),
                            Name = zone.Name, // Name of the zone, should be the same as the audio group
                            CameraList = fqidCameras,
                            SpeakerList = new List<FQID> { speaker.FQID }
                        };

                        // Each group always holds exactly one zone with one speaker, the leader.
                        audioGroup.ZoneList.Add(zoneWithFqids);
                        audioGroups.Add(audioGroup);
                    }
                }
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Error when creating legacy AudioGroups from Audio Edge zones.", e);
            }

            return audioGroups;
        }
    }
}
