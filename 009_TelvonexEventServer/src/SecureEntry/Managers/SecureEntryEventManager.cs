/*
 * Passes events and door states pushed by the shared SecureEntry web-socket client to the
 * access-control platform. The constructor subscribes to both client events and Dispose
 * unsubscribes them, so the manager receives callbacks only between those two calls. Door states
 * go to the SecureEntryStateManager, which filters and caches them, and events are converted to
 * ACEvent objects and raised through FireEventsOccurred.
 */
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl.Plugin;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    internal class SecureEntryEventManager : ACEventManager, IDisposable
    {
        private readonly SecureEntryStateManager stateManager;
        private bool disposedValue;

        public SecureEntryEventManager(SecureEntryStateManager stateManager)
        {
            this.stateManager = stateManager;
            SecureEntryWsClient.Instance.Events.EventsReceived += EventService_EventsReceived;
            SecureEntryWsClient.Instance.Events.StatesReceived += EventService_StatesReceived;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The client is a singleton, so without unsubscribing it would keep this
                    // manager reachable and keep calling it after disposal.
                    SecureEntryWsClient.Instance.Events.StatesReceived -= EventService_StatesReceived;
                    SecureEntryWsClient.Instance.Events.EventsReceived -= EventService_EventsReceived;
                }
                disposedValue = true;
            }
        }

        private void EventService_StatesReceived(object sender, Util.SecureEntryEventsReceivedArgs e)
        {
            var receivedStates = e.DoorStateBatch.States.Select(dse =>
                new DoorStateInfo(dse.DoorId, dse.States, dse.TimestampUtc));

            // Materialised with ToList because SetStates takes a list.
            stateManager.SetStates(receivedStates.ToList());
        }

        private void EventService_EventsReceived(object sender, Util.SecureEntryEventsReceivedArgs e)
        {
            // Each protocol event is mapped one to one, with an empty property list; the sequence
            // is lazy and is evaluated by FireEventsOccurred.
            var acEvents = e.EventBatch.Events.Select(seEvent =>
                new ACEvent(
                    seEvent.Id,
                    seEvent.EventTypeId,
                    seEvent.SourceOperationInstanceId,
                    seEvent.TimestampUtc,
                    seEvent.Message,
                    seEvent.Reason,
                    seEvent.RelatedCredentialHolders,
                    seEvent.RelatedElementIds,
                    new List<ACProperty>()));

            FireEventsOccurred(acEvents);
        }
    }
}
