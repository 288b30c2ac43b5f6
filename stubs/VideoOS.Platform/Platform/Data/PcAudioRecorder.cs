// Stand-in for the VMS SDK (VideoOS.*): the PC's microphone as a source for talking to speakers; here it
// gives silence at a fixed level, as no sound card is used. See the README.
namespace VideoOS.Platform.Data
{
    public class PcAudioRecorder
    {
        /// <summary>The level the recorder reports while recording (0..100).</summary>
        public int Level { get; set; }
    }
}
