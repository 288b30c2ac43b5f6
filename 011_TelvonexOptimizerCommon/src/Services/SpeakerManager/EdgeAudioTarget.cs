/*
 * Presents an Audio Edge zone as an IAudioTarget whose only speaker, if any, is the paging source,
 * along with the given cameras; null arguments become empty lists.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class EdgeAudioTarget : IAudioTarget
    {
        private readonly AudioEdgeZone edgeZone;

        public EdgeAudioTarget(FQID pagingSource, List<FQID> cameras, AudioEdgeZone edgeZone)
        {
            this.edgeZone = edgeZone;
            Cameras = cameras ?? new List<FQID>();
            Speakers = pagingSource != null ? new List<FQID> { pagingSource } : new List<FQID>();
        }

        public string Id => edgeZone.Id;
        public string Name => edgeZone.Name;
        public List<FQID> Speakers { get; }
        public List<FQID> Cameras { get; }
        /// <summary>
        /// Creates a new AudioEdgeZoneService and asks it on every read, so the value is never
        /// cached.
        /// </summary>
        public bool IsAccessible => new AudioEdgeZoneService().IsAvailable(edgeZone);
        public bool IsStandalone => edgeZone.IsStandalone;
        public bool ShowInSidePanel => true;
    }
}
