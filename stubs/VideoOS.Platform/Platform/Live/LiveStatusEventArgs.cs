// Stand-in for the VMS SDK (VideoOS.*): a change of a live feed's state: the flags now and the ones that changed. See the README.
using System;

namespace VideoOS.Platform.Live
{
    public class LiveStatusEventArgs : EventArgs
    {
        public LiveStatusEventArgs(StatusFlags currentStatusFlags, StatusFlags changedStatusFlags)
        {
            CurrentStatusFlags = currentStatusFlags;
            ChangedStatusFlags = changedStatusFlags;
        }

        public StatusFlags CurrentStatusFlags { get; }
        public StatusFlags ChangedStatusFlags { get; }
    }
}
