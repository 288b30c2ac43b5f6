// Stand-in for the VMS SDK (VideoOS.*): sends the PC's microphone audio to a VMS speaker (push to talk).
// Here it connects when the speaker is in the site, keeps whether it transmits and reports the recorder's
// level as the meter. While it transmits, the recorder's audio (silence: 20 ms frames of 8 kHz 16-bit mono PCM)
// goes to the recording server of the speaker (the host's, over the messaging: TalkMessageId), which hands it to
// the speaker's driver; a speaker no recording server takes keeps it nowhere. See the README.
using System;
using System.Threading;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform.Data
{
    public class OutgoingSpeakerController : IDisposable
    {
        /// <summary>
        /// The stand-in's message to the recording server: data "start" (answered when it takes the speaker's
        /// audio), an AudioHeader and frame pair (answered with the SpeakerStreamStatus), then "stop".
        /// </summary>
        public const string TalkMessageId = "StandIn.SpeakerTalk";

        private static readonly AudioHeader PcmHeader = new AudioHeader { CodecType = 1, CodecSubtype = 0, BitsPerSample = 16, ChannelCount = 1, Frequency = 8000 };

        private PcAudioRecorder recorder;
        private Thread sender;

        public delegate void OutgoingAudioMeterEventHandler(object sender, OutgoingAudioMeterEventArgs e);

        public event OutgoingAudioMeterEventHandler OutgoingAudioMeterEvent;

        public event EventHandler OutgoingAudioErrorTextEvent;

        public bool DoRetryConnect { get; set; }

        public bool Connected { get; private set; }

        public bool Transmitting { get; private set; }

        public FQID SpeakerFQID { get; private set; }

        public string OutgoingAudioErrorText { get; private set; }

        public void Init(PcAudioRecorder pcAudioRecorder)
        {
            recorder = pcAudioRecorder;
        }

        public void Connect(FQID speakerFqid)
        {
            if (recorder == null)
            {
                throw new InvalidOperationException("Init must be called before Connect.");
            }

            SpeakerFQID = speakerFqid;
            Connected = Configuration.Instance.GetItem(speakerFqid) != null;
            if (!Connected)
            {
                OutgoingAudioErrorText = "OutgoingAudioErrorSpeakerNotFound";
                OutgoingAudioErrorTextEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void TransmitStart()
        {
            if (!Connected)
            {
                return;
            }

            Transmitting = true;
            OutgoingAudioMeterEvent?.Invoke(this, new OutgoingAudioMeterEventArgs { OutgoingAudioMeter = recorder.Level });
            try
            {
                if (sender == null && EnvironmentManager.Instance.SendMessage(new Message(TalkMessageId, "start"), SpeakerFQID).Count > 0)
                {
                    sender = new Thread(SendAudio) { IsBackground = true, Name = "Outgoing audio" };
                    sender.Start();
                }
            }
            catch (Exception)
            {
                OutgoingAudioErrorText = "OutgoingAudioErrorSendingAudioToSpeaker";
                OutgoingAudioErrorTextEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void TransmitStop()
        {
            StopSending();
            OutgoingAudioMeterEvent?.Invoke(this, new OutgoingAudioMeterEventArgs { OutgoingAudioMeter = 0 });
        }

        public void Close()
        {
            StopSending();
            Connected = false;
        }

        private void StopSending()
        {
            Transmitting = false;
            var running = sender;
            sender = null;
            if (running != null)
            {
                running.Join();
                EnvironmentManager.Instance.SendMessage(new Message(TalkMessageId, "stop"), SpeakerFQID);
            }
        }

        /// <summary>One frame of the recorder's audio every 20 ms while transmitting.</summary>
        private void SendAudio()
        {
            while (Transmitting)
            {
                EnvironmentManager.Instance.SendMessage(new Message(TalkMessageId, Tuple.Create(PcmHeader, new byte[320])), SpeakerFQID);
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Close();
        }

        public class OutgoingAudioMeterEventArgs : EventArgs
        {
            public int OutgoingAudioMeter { get; set; }
        }
    }
}
