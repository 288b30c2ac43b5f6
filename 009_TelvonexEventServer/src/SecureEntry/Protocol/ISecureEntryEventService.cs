using Telvonex.EventServer.SecureEntry.Util;
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    /// <summary>
    /// Provides access to a stream of events
    /// </summary>
    internal interface ISecureEntryEventService : IDisposable
    {
        /// <summary>
        /// An event that is raised when new events are available
        /// </summary>
        event EventHandler<SecureEntryEventsReceivedArgs> EventsReceived;

        /// <summary>
        /// An event that is raised when new states are available
        /// </summary>
        event EventHandler<SecureEntryEventsReceivedArgs> StatesReceived;
    }
}
