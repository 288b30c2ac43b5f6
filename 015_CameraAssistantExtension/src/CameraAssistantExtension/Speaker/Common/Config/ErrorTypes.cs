/*
 * Error states for speakers, with Nothing as the zero default.
 */
namespace CameraAssistantExtension.Speaker.Common.Config
{
   public enum ErrorTypes // NOSONAR
   {
      Nothing,
      Disconnected,
      AccessDenied,
      Error,
      OutgoingAudioError,
   }
}
