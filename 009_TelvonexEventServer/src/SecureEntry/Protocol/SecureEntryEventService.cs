/*
 * Receives event batches and door-state batches from the WebSocket client and dispatches them to
 * EventsReceived and StatesReceived subscribers. The constructor subscribes to MessageReceived,
 * and envelopes of type eventBatch or doorState are decoded and handled. A batch that arrives with
 * no subscriber is queued, and the next handler added replays the queue in arrival order. Each
 * kind has its own queue, which also serves as the lock shared by its subscribe path and its
 * receive path. Every batch is counted and acknowledged right after dispatch or caching: event
 * batches by ack id, state batches with a data-less stateAck.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class SecureEntryEventService : ISecureEntryEventService, IDisposable
    {
        private readonly IWsClient secureEntryWsClient;
        /// <summary>
        /// Backing delegate for EventsReceived; its add accessor also flushes cached event batches.
        /// </summary>
        private EventHandler<SecureEntryEventsReceivedArgs> eventsReceivedEventHandler;
        private EventHandler<SecureEntryEventsReceivedArgs> statesReceivedEventHandler;
        /// <summary>
        /// Holds event batches received while no handler was attached. It is also the lock for
        /// adding event handlers and for dispatching events.
        /// </summary>
        private readonly Queue<EventBatchData> cachedEventBatches = new Queue<EventBatchData>();
        private readonly Queue<DoorStateEventBatchData> cachedStateBatches = new Queue<DoorStateEventBatchData>();

        [Localizable(false)]
        private readonly ThroughputTracker eventThroughputTracker = new ThroughputTracker("Event", 1000);
        [Localizable(false)]
        private readonly ThroughputTracker stateThroughputTracker = new ThroughputTracker("State", 1000);

        public SecureEntryEventService(IWsClient secureEntryWsClient)
        {
            this.secureEntryWsClient = secureEntryWsClient;
            secureEntryWsClient.MessageReceived += SecureEntryWsClient_MessageReceived;
        }

        /// <summary>
        /// Is fired when Telvonex Secure Entry events with external input sources has been received.
        /// </summary>
        public event EventHandler<SecureEntryEventsReceivedArgs> EventsReceived
        {
            add
            {
                // Adding the handler and flushing under the receive lock keeps the order. A batch
                // arriving meanwhile waits and then goes to the new handler, or it was already
                // cached and is replayed first.
                lock (cachedEventBatches)
                {
                    eventsReceivedEventHandler += value;
                    FlushEventCache();
                }
            }
            remove
            {
                eventsReceivedEventHandler -= value;
            }
        }

        /// <summary>
        /// Is fired when Telvonex Secure Entry event state changes has been received.
        /// </summary>
        public event EventHandler<SecureEntryEventsReceivedArgs> StatesReceived
        {
            add
            {
                lock (cachedStateBatches)
                {
                    statesReceivedEventHandler += value;
                    FlushStateCache();
                }
            }
            remove
            {
                statesReceivedEventHandler -= value;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // There is no disposed flag; a second call only repeats the unsubscribe, which has no
            // effect once the delegate is removed.
            if (disposing)
            {
                secureEntryWsClient.MessageReceived -= SecureEntryWsClient_MessageReceived;
            }
        }

        private async Task AckEventsAsync(int ackId, string connectionContext)
        {
            try
            {
                await secureEntryWsClient.SendMessageAsync("eventBatchAck", new EventBatchAckData(ackId), null, connectionContext);
                Log.Debug($"Event batch ack ({ackId})");
            }
            catch (SecureEntryWsConnectionContextChangedException)
            {
                // The connection changed after the batch arrived, so only a debug line is written
                // instead of an error.
                Log.Debug($"Event batch ack ({ackId}) was not sent since connection was reset");
            }
            catch (SecureEntryWsException ex)
            {
                Log.Error($"Could not ack event ({ackId}).", ex);
            }
        }

        private async Task AckStateAsync(string connectionContext)
        {
            try
            {
                // State acks carry no data and no ack id; one ack goes out per state batch, with
                // nothing naming which batch it answers.
                await secureEntryWsClient.SendMessageAsync<object>("stateAck", null, null, connectionContext);
                Log.Debug("State batch ack");
            }
            catch (SecureEntryWsConnectionContextChangedException)
            {
                Log.Debug("State batch ack was not sent since connection was reset");
            }
            catch (SecureEntryWsException ex)
            {
                Log.Error("Could not ack state.", ex);
            }
        }

        private void SecureEntryWsClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            var connectionContext = e.ConnectionContext;
            Response response = new Response(e.Envelope.Data, e.Envelope.Code);

            // Types are matched exactly; any other envelope type falls through untouched.
            if (e.Envelope.Type.Equals("doorState"))
            {
                HandleStateBatch(response.GetData<DoorStateEventBatchData>(), connectionContext);
            }
            else if (e.Envelope.Type.Equals("eventBatch"))
            {
                HandleEventBatch(response.GetData<EventBatchData>(), connectionContext);
            }
        }

        private void HandleEventBatch(EventBatchData eventBatchData, string connectionContext)
        {
            lock (cachedEventBatches)
            {
                // Subscriber code runs while the lock is held, so a slow handler delays later
                // event batches and any new EventsReceived subscription.
                if (eventsReceivedEventHandler != null)
                {
                    Log.Debug($"Processing event batch ({GetBatchInfo(eventBatchData)})");
                    eventsReceivedEventHandler?.Invoke(this, new SecureEntryEventsReceivedArgs(eventBatchData));
                }
                else
                {
                    // Cached batches live only in memory until a handler subscribes; the ack below
                    // is sent either way.
                    cachedEventBatches.Enqueue(eventBatchData);
                    Log.Warn($"Caching received event batch ({GetBatchInfo(eventBatchData)})");
                }
            }
            // Counts individual events: a batch of 25 events adds 25, whether it was dispatched or
            // cached.
            eventThroughputTracker.Add(eventBatchData.Events.Count);
            AckEventsAsync(eventBatchData.AckId, connectionContext).Track(Tracker.Instance, "Ack Event Batch");
        }

        private void HandleStateBatch(DoorStateEventBatchData stateBatchData, string connectionContext)
        {
            lock (cachedStateBatches)
            {
                // Makes the same dispatch-or-cache choice as for events, under the state queue's
                // lock.
                if (statesReceivedEventHandler != null)
                {
                    Log.Debug($"Processing state batch ({GetBatchInfo(stateBatchData)})");
                    statesReceivedEventHandler?.Invoke(this, new SecureEntryEventsReceivedArgs(stateBatchData));
                }
                else
                {
                    cachedStateBatches.Enqueue(stateBatchData);
                    Log.Warn($"Caching received state batch ({GetBatchInfo(stateBatchData)})");
                }
            }

            stateThroughputTracker.Add(stateBatchData.States.Count);
            AckStateAsync(connectionContext).Track(Tracker.Instance, "Ack State Batch");
        }

        /// <summary>
        /// The caller holds the queue lock, so this cannot interleave with the receive thread.
        /// If a handler throws, the rest of the queue stays cached and the error is
        /// only tracked.
        /// </summary>
        private void FlushEventCache()
        {
            try
            {
                // This check only keeps the debug line from being written for empty flushes.
                if (cachedEventBatches.Any())
                {
                    Log.Debug($"Flushing cached events (batch count: {cachedEventBatches.Count})");
                    while (cachedEventBatches.Any())
                    {
                        // The batch is dequeued before the handler runs, so if the handler throws,
                        // this batch is gone and only the ones behind it stay cached for the next
                        // subscription.
                        EventBatchData eventBatchData = cachedEventBatches.Dequeue();
                        eventsReceivedEventHandler?.Invoke(this, new SecureEntryEventsReceivedArgs(eventBatchData));
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Flush Event Cache Error", ex);
            }
        }

        /// <summary>
        /// Replays cached door-state batches the same way, called by the StatesReceived add
        /// accessor while it holds cachedStateBatches. A throwing handler stops the loop, and the
        /// remaining batches wait for the next subscription.
        /// </summary>
        private void FlushStateCache()
        {
            try
            {
                if (cachedStateBatches.Any())
                {
                    Log.Debug($"Flushing cached states (batch count: {cachedStateBatches.Count})");
                    while (cachedStateBatches.Any())
                    {
                        DoorStateEventBatchData stateBatchData = cachedStateBatches.Dequeue();
                        statesReceivedEventHandler?.Invoke(this, new SecureEntryEventsReceivedArgs(stateBatchData));
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Flush State Cache Error", ex);
            }
        }

        /// <summary>
        /// Builds a log suffix, such as "size: 25 id: 7" for an event batch or "size: 3" for a
        /// state batch, which has no ack id; any other object gives an empty string.
        /// </summary>
        private string GetBatchInfo(object batchData)
        {
            if (batchData is EventBatchData eventBatchData)
            {
                return $"size: {eventBatchData.Events.Count} id: {eventBatchData.AckId}";
            }
            else if (batchData is DoorStateEventBatchData stateBatchData)
            {
                return $"size: {stateBatchData.States.Count}";
            }
            return string.Empty;
        }
    }
}
