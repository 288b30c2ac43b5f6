/*
 * Answers questions about an Audio Edge zone. It gives the zone's intermediary device IP and
 * whether the zone is available. It also tells whether the zone has a paging source and which
 * platform item that source is.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager.Edge
{
    public interface IAudioEdgeZoneService
    {
        string GetIntermediaryAudioDeviceIp(AudioEdgeZone zone);

        Item GetPagingSourceItem(AudioEdgeZone zone);

        bool HasPagingSource(AudioEdgeZone zone);

        bool IsAvailable(AudioEdgeZone zone);
    }
}
