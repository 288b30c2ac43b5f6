/*
 * Wraps an AudioPlayerControl generated by ClientControl.Instance and forwards the IAudioPlayer
 * members to it. GetControl exposes the control itself so it can be hosted in a form. Speaker FQID
 * access goes through a client version check on every use. Close also disposes the control, so the
 * wrapper must not be used after Close.
 */
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.Util.AudioPlayerService
{
    public class XProtectAudioPlayerLegacy : IAudioPlayer
    {
        private readonly AudioPlayerControl audioPlayerControl;

        public XProtectAudioPlayerLegacy()
        {
            audioPlayerControl = ClientControl.Instance.GenerateAudioPlayerControl();
        }

        /// <summary>
        /// Ties the generated control to the given window information; the factory uses the
        /// parameterless constructor.
        /// </summary>
        public XProtectAudioPlayerLegacy(WindowInformation windowInformation)
        {
            audioPlayerControl = ClientControl.Instance.GenerateAudioPlayerControl(windowInformation);
        }

        /// <summary>
        /// Evaluated on each access rather than cached; true for Version2018R2 and newer.
        /// </summary>
        public bool IsSpeakerSupported => XProtectVersionService.IsSameOrNewerClientVersion(XProtectVersions.Version2018R2);

        public bool HasControl => true;

        public bool Mute { get => audioPlayerControl.Mute; set => audioPlayerControl.Mute = value; }

        public int ConnectionState => audioPlayerControl.ConnectionState;

        public double Volume { get => audioPlayerControl.Volume; set => audioPlayerControl.Volume = value; }

        public FQID MicrophoneFQID { get => audioPlayerControl.MicrophoneFQID; set => audioPlayerControl.MicrophoneFQID = value; }

        public FQID PlaybackControllerFQID { get => audioPlayerControl.PlaybackControllerFQID; set => audioPlayerControl.PlaybackControllerFQID = value; }

        /// <summary>
        /// Both getter and setter throw NotSupportedException when IsSpeakerSupported is false,
        /// rather than returning null or ignoring the value.
        /// </summary>
        public FQID SpeakerFQID
        {
            get
            {
                if (!IsSpeakerSupported)
                    throw new System.NotSupportedException("No speaker support in 2018 R1 and older");
                return GetSpeakerFqid();
            }
            set
            {
                if (IsSpeakerSupported)
                    SetSpeakerFqid(value);
                else
                    throw new System.NotSupportedException("No speaker support in 2018 R1 and older");
            }
        }


        public void Initialize()
        {
            audioPlayerControl.Initialize();
        }

        public void Connect()
        {
            audioPlayerControl.Connect();
        }

        public void Disconnect()
        {
            audioPlayerControl.Disconnect();
        }

        public void Close()
        {
            audioPlayerControl.Close();
            // Dispose follows Close because this wrapper created the control and nothing else
            // releases it.
            audioPlayerControl.Dispose();
        }

        /// <summary>
        /// Returns the same control instance on each call, matching HasControl being true.
        /// </summary>
        public Control GetControl()
        {
            return audioPlayerControl;
        }

        private FQID GetSpeakerFqid()
        {
            return audioPlayerControl.SpeakerFQID;
        }

        private void SetSpeakerFqid(FQID fqid)
        {
            audioPlayerControl.SpeakerFQID = fqid;
        }
    }
}
