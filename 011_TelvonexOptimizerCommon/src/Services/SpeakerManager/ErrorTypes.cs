/*
 * Error kinds for speaker actions; Nothing, value zero, means no error.
 */
namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public enum ErrorTypes
    {
        Nothing,
        Disconnected,
        AccessDenied,
        Error,
        OutgoingAudioError
    }
}
