/*
 * Wraps a parsed MediaClip as an IAudioTargetClip and exposes its number as the string id;
 * CgiAudioTargetClient unwraps it through UnderlyingClip for playback.
 */
namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class CgiAudioTargetClip : IAudioTargetClip
    {
        private readonly MediaClip mediaClip;

        public CgiAudioTargetClip(MediaClip mediaClip)
        {
            this.mediaClip = mediaClip;
        }

        public string Name => mediaClip.Name;
        public string ClipId => mediaClip.Number.ToString();

        internal MediaClip UnderlyingClip => mediaClip;
    }
}
