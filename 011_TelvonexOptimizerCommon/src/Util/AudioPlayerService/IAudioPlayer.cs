/*
 * Declares the contract for an audio player tied to microphone, speaker and playback-controller
 * FQIDs, exposing mute, volume and connection state, connect, disconnect and close calls, and a
 * WinForms control to host it.
 */
using System.Windows.Forms;

using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService {
    public interface IAudioPlayer {
        bool IsSpeakerSupported { get; }
        bool HasControl { get; }

        bool Mute { get; set; }
        int ConnectionState { get; }
        double Volume { get; set; }
        FQID MicrophoneFQID { get; set; }
        FQID PlaybackControllerFQID { get; set; }
        FQID SpeakerFQID { get; set; }

        void Initialize();
        void Connect();
        void Disconnect();
        void Close();
        Control GetControl();
    }
}
