/*
 * Event data that pairs an error message with the audio target it concerns; both values are fixed
 * in the constructor.
 */
using System;

namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class AudioActionErrorEventArgs : EventArgs
    {
        public AudioActionErrorEventArgs(string error, IAudioTarget audioTarget)
        {
            Error = error;
            AudioTarget = audioTarget;
        }

        public string Error { get; }

        public IAudioTarget AudioTarget { get; }
    }
}
