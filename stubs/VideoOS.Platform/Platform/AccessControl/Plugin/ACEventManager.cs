// Stand-in for the VMS SDK (VideoOS.*): hands the VMS the events of an access-control system (the VMS turns each into an event of its own). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACEventManager
    {
        public event EventHandler<IEnumerable<ACEvent>> EventsOccurred;

        protected void FireEventsOccurred(IEnumerable<ACEvent> events)
        {
            EventsOccurred?.Invoke(this, events);
        }
    }
}
