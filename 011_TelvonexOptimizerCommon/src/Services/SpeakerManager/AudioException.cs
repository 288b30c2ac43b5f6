using MipType = VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class AudioException
    {
        public System.Exception CaughtException { get; set; }

        /// <summary>
        /// Record Configuration Errors won't have the Pair FQID
        /// </summary>
        public MipType.FQID SpeakerFqid { get; set; }
        /// <summary>
        /// this is set to true for all lowPurity related errors
        /// Minor Errors are suitable for retry mechanism whereas
        /// Major errors requires user intervention
        /// </summary>
        public bool IsMinor { get; set; }

        /// <summary>
        /// Category of the failure; IsMinor decides whether a retry is worth trying.
        /// </summary>
        public ErrorTypes Error { get; set; }
    }
}
