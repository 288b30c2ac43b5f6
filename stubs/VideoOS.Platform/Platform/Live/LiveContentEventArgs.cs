// Stand-in for the VMS SDK (VideoOS.*): one frame of a live feed, or the error that took its place. See the README.
using System;

namespace VideoOS.Platform.Live
{
    public class LiveContentEventArgs : EventArgs
    {
        public LiveContentEventArgs(LiveSourceContent liveContent, Exception exception)
        {
            LiveContent = liveContent;
            Exception = exception;
        }

        public LiveSourceContent LiveContent { get; }
        public Exception Exception { get; }
    }
}
