/*
 * Holds fixed error message strings. CgiAudioTargetClient raises NoConnection, and it compares
 * caught exception messages with EmptyMediaClipBug, which is the text MediaClip throws when
 * parsing fails.
 */
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    [Localizable(false)]
    public class AudioErrors
    {
        public static readonly string AccessDenied = "Access denied.";
        public static readonly string FullStorage = "The remote server returned an error: (413) Request Entity Too Large.";
        public static readonly string NoConnection = "Unable to establish connection.";
        public static readonly string EmptyMediaClipBug = "Failed to parse media clip information";
    }
}
