// Stand-in for the VMS SDK (VideoOS.*): the state of a live feed, as flags (LiveStatusEventArgs). See the README.
using System;

namespace VideoOS.Platform.Live
{
    [Flags]
    public enum StatusFlags
    {
        None = 0,
        LiveFeed = 1,
        Motion = 2,
        Recording = 4,
        NotAvailable = 8
    }
}
