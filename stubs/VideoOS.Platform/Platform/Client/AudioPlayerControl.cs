// Stand-in for the VMS SDK (VideoOS.*): the older Smart Client audio player, a WinForms control with the
// same state as AudioPlayer; it resolves the devices in the site, no sound is played. See the README.
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public class AudioPlayerControl : UserControl
    {
        public AudioPlayerControl()
        {
        }

        public AudioPlayerControl(WindowInformation windowInformation)
        {
            WindowInformation = windowInformation;
        }

        public WindowInformation WindowInformation { get; }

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
