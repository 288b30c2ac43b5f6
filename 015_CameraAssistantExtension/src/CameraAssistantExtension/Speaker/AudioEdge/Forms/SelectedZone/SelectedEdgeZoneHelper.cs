/*
 * Turns a stored Audio Edge zone into the AudioGroup shape: GetEdgeZone finds the zone by id, then
 * CreateAudioGroupsFromEdgeZones builds a group holding one Zone with its cameras and paging
 * speaker. Store errors are logged, not thrown, so callers get null when the zone is missing, the
 * lookup fails or the zone has no speaker.
 */
namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.SelectedZone
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.OptimizerCommon.Persistence;
    using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
    using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
    using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
    using Telvonex.LoggerRegistryConfig;
    using VideoOS.Platform;

    internal class SelectedEdgeZoneHelper
    {
        public static AudioGroup GetEdgeZone(string zoneId)
        {
            IList<AudioEdgeZone> zones = new List<AudioEdgeZone>();

            try
            {
                IAudioEdgeConfigurationService configurationService = new AudioEdgeConfigurationService();
                // The match is exact string equality; with no match the list stays empty and the
                // method returns null.
                AudioEdgeZone zone = configurationService.GetAllZones().FirstOrDefault(z => z.Id == zoneId);

                if (zone != null)
                {
                    zones.Add(zone);
                }
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Error fetching zone from database.", e);
            }

            // The list holds at most one zone, so at most one group comes back.
            return CreateAudioGroupsFromEdgeZones(zones).FirstOrDefault();
        }

        private static List<AudioGroup> CreateAudioGroupsFromEdgeZones(IList<AudioEdgeZone> zones)
        {
            IAudioEdgeConfigurationService edgeService = new AudioEdgeConfigurationService();
            List<AudioGroup> edgeZones = new List<AudioGroup>();

            try
            {
                foreach (AudioEdgeZone zone in zones)
                {
                    // Each group gets a new default FQID, not one tied to the zone.
                    AudioGroup audioEdgeZone = new AudioGroup()
                    {
                        Id = new FQID(),
                        Name = zone.Name,
                    };

                    List<FQID> cameras = new List<FQID>();
                    foreach (string cameraId in edgeService.GetCamerasForZone(zone))
                    {
                        Item item = Configuration.Instance.GetItem(Guid.Parse(cameraId), Kind.Camera);
                        // Camera ids that no longer resolve to an item are skipped, so the group
                        // may list fewer cameras than the store holds.
                        if (item != null)
                        {
                            cameras.Add(item.FQID);
                        }
                    }

                    // Loads speaker associated with audio edge zone
                    IAudioEdgeZoneService edgeZoneApi = new AudioEdgeZoneService();
                    Item speaker = edgeZoneApi.GetPagingSourceItem(zone);

                    // A zone without a paging source yields no group, even if it has cameras.
                    if (speaker != null)
                    {
                        // The speaker is both leader and sole speaker, and the zone id string is
                        // parsed into IdGuid.
                        Zone audioZone = new Zone()
                        {
                            Leader = speaker.FQID,
                            IdGuid = Guid.Parse(zone.Id),
                            Name = zone.Name,
                            CameraList = cameras,
                            SpeakerList = new List<FQID>() { speaker.FQID },
                        };

                        audioEdgeZone.ZoneList.Add(audioZone);
                        edgeZones.Add(audioEdgeZone);
                    }
                }
            }
            catch (MilestoneItemStoreServiceException ex)
            {
                // The catch wraps the whole loop, so a store failure returns the groups built
                // before it.
                Log.Error("Error when creating legacy AudioGroups from Audio Edge zones.", ex);
            }

            return edgeZones;
        }
    }
}
