/*
 * Builds the Edge audio targets from the Audio Edge configuration on every call; clip listing and
 * playback are inherited from CgiAudioTargetClient. A zone becomes a target only when its paging
 * source resolves to an item. Its camera ids are parsed as GUIDs and looked up as cameras, and ids
 * that do not resolve are left out.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class EdgeAudioTargetClient : CgiAudioTargetClient
    {
        public override IList<IAudioTarget> GetAllAudioTargets()
        {
            IAudioEdgeConfigurationService configService = new AudioEdgeConfigurationService();
            IAudioEdgeZoneService zoneService = new AudioEdgeZoneService();
            var audioTargets = new List<IAudioTarget>();
            // Any exception, including a camera id that Guid.Parse rejects, ends the loop; it is
            // logged, and the targets built so far are returned.
            try
            {
                var zones = configService.GetAllZones();
                foreach (var zone in zones)
                {
                    var pagingSourceItem = zoneService.GetPagingSourceItem(zone);
                    if (pagingSourceItem != null)
                    {
                        var cameraFqids = new List<FQID>();
                        var cameraIds = configService.GetCamerasForZone(zone);
                        foreach (var cameraId in cameraIds)
                        {
                            var cameraItem = Configuration.Instance.GetItem(Guid.Parse(cameraId), Kind.Camera);
                            if (cameraItem != null)
                                cameraFqids.Add(cameraItem.FQID);
                        }
                        audioTargets.Add(new EdgeAudioTarget(pagingSourceItem.FQID, cameraFqids, zone));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error when creating audio targets from Audio Edge zones.", ex);
            }
            return audioTargets;
        }
    }
}
