// Stand-in for the VMS SDK (VideoOS.*): a driver's speakers; the framework opens a stream per talk, sends the audio frames to it and destroys it. See the README.
using System;
using VideoOS.Platform.DriverFramework.Data;

namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class SpeakerManager
    {
        protected SpeakerManager(Container container)
        {
            Container = container;
        }

        protected Container Container { get; }

        public abstract Guid CreateSpeakerStream(string deviceId);

        public abstract SpeakerStreamStatus SendFrame(Guid speakerStreamInstance, AudioHeader audioHeader, byte[] data);

        public abstract void Destroy(Guid speakerStreamInstance);
    }
}
