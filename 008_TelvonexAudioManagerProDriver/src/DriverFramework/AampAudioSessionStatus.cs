/*
 * Defines four session states: none, initializing, ready and error.
 */
namespace Telvonex.AudioManagerProDriver.DriverFramework
{
    public enum AampAudioSessionStatus
    {
        None,
        Initializing,
        Ready,
        Error
    }
}
