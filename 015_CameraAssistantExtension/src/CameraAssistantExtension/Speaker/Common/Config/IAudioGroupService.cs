/*
 * Contract for adding an audio group with a given FQID; reports success as bool.
 */
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Common.Config
{
   internal interface IAudioGroupService
   {
      bool TryToAdd(AudioGroup audioGroup, FQID newFQID);
   }
}
