/*
 * Queries on an audio edge zone: its intermediary device IP, its paging source item, whether it
 * has one and whether it is available.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common
{
   internal interface IAudioEdgeZoneService
   {
      string GetIntermediaryAudioDeviceIp(AudioEdgeZone zone);

      Item GetPagingSourceItem(AudioEdgeZone zone);

      bool HasPagingSource(AudioEdgeZone zone);

      bool IsAvailable(AudioEdgeZone zone);
   }
}
