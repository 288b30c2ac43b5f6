/*
 * Adapts the SDK's AudioPlayer, which has no UI control, to IAudioPlayer by forwarding every
 * property and lifecycle call to one wrapped instance. HasControl is false and GetControl always
 * throws, so a caller that needs a control must check HasControl first. Speaker support is
 * reported unconditionally.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    public class XProtectAudioPlayer : IAudioPlayer
    {
        private readonly AudioPlayer audioPlayer;

        public XProtectAudioPlayer()
        {
            audioPlayer = new AudioPlayer();
        }

        /// <summary>
        /// Binds the player to the given playback controller; the factory uses only the
        /// parameterless constructor.
        /// </summary>
        public XProtectAudioPlayer(FQID playbackControllerFqid)
        {
            audioPlayer = new AudioPlayer(playbackControllerFqid);
        }

        public bool HasControl => false;

        /// <summary>
        /// Constant here, unlike the legacy wrapper, which checks the client version.
        /// </summary>
        public bool IsSpeakerSupported => true;

        public bool Mute { get => audioPlayer.Mute; set => audioPlayer.Mute = value; }

        public int ConnectionState => audioPlayer.ConnectionState;

        public double Volume { get => audioPlayer.Volume; set => audioPlayer.Volume = value; }

        public FQID MicrophoneFQID { get => audioPlayer.MicrophoneFQID; set => audioPlayer.MicrophoneFQID = value; }

        public FQID PlaybackControllerFQID { get => audioPlayer.PlaybackControllerFQID; set => audioPlayer.PlaybackControllerFQID = value; }

        public FQID SpeakerFQID { get => audioPlayer.SpeakerFQID; set => audioPlayer.SpeakerFQID = value; }

        public void Initialize()
        {
            audioPlayer.Initialize();
        }

        public void Connect()
        {
            audioPlayer.Connect();
        }

        public void Disconnect()
        {
            audioPlayer.Disconnect();
        }

        public void Close()
        {
            audioPlayer.Close();
        }

        public System.Windows.Forms.Control GetControl()
        {
            throw new NotImplementedException("New AudioPlayer class doesn't have a control.");
        }
    }
}
