// Stand-in for the VMS SDK (VideoOS.*): plays the audio of a microphone (and routes it to a speaker) in the
// Smart Client; here it resolves the devices in the site and keeps its state, no sound is played. See the README.
namespace VideoOS.Platform.Client
{
    public class AudioPlayer
    {
        public AudioPlayer()
        {
        }

        public AudioPlayer(FQID playbackControllerFqid)
        {
            PlaybackControllerFQID = playbackControllerFqid;
        }

        public bool Mute { get; set; }

        /// <summary>0 while not connected, 1 once the microphone (or speaker) was found in the site.</summary>
        public int ConnectionState { get; private set; }

        public double Volume { get; set; } = 1.0;

        public FQID MicrophoneFQID { get; set; }

        public FQID PlaybackControllerFQID { get; set; }

        public FQID SpeakerFQID { get; set; }

        public bool Initialized { get; private set; }

        public void Initialize()
        {
            Initialized = true;
        }

        public void Connect()
        {
            FQID source = MicrophoneFQID ?? SpeakerFQID;
            ConnectionState = Initialized && source != null && Configuration.Instance.GetItem(source) != null ? 1 : 0;
        }

        public void Disconnect()
        {
            ConnectionState = 0;
        }

        public void Close()
        {
            Disconnect();
            Initialized = false;
        }
    }
}
