// Stand-in for the VMS SDK (VideoOS.*): sends the PC's microphone audio to a VMS speaker (push to talk).
// Here it connects when the speaker is in the site, keeps whether it transmits and reports the recorder's
// level as the meter; the audio itself goes nowhere. See the README.
using System;

namespace VideoOS.Platform.Data
{
    public class OutgoingSpeakerController : IDisposable
    {
        private PcAudioRecorder recorder;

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
        }

        public void TransmitStop()
        {
            Transmitting = false;
            OutgoingAudioMeterEvent?.Invoke(this, new OutgoingAudioMeterEventArgs { OutgoingAudioMeter = 0 });
        }

        public void Close()
        {
            Transmitting = false;
            Connected = false;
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
