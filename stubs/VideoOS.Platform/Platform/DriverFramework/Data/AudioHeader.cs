// Stand-in for the VMS SDK (VideoOS.*): the format of an audio frame the framework sends to a speaker. See the README.
namespace VideoOS.Platform.DriverFramework.Data
{
    public class AudioHeader
    {
        public int CodecType { get; set; }
        public int CodecSubtype { get; set; }
        public int BitsPerSample { get; set; }
        public int ChannelCount { get; set; }
        public int Frequency { get; set; }
    }
}
