/*
 * Fetches a whole collection as a streaming exchange: a begin request goes out under a fresh
 * context id, and replies carrying that id are routed into a per-call queue and read until an end
 * message arrives. Each resources message is acknowledged with its ackId before its items join the
 * result. The client's MessageReceived event feeds the queues, so the handler is attached for each
 * GetAsync call and removed in finally.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Get;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class GetCollectionService<T> : IGetCollectionService<T>, IDisposable
    {
        private readonly string collectionName;
        private readonly IWsClient wsClient;
        /// <summary>
        /// Maps a call's context id to the queue its replies go to; an entry exists only while its
        /// GetAsync call runs, so concurrent calls stay apart.
        /// </summary>
        private readonly ConcurrentDictionary<string, DataQueue<SecureEntryWsEnvelope>> messageQueues = new ConcurrentDictionary<string, DataQueue<SecureEntryWsEnvelope>>();
        private bool disposedValue;

        public GetCollectionService(string collectionName, IWsClient wsClient)
        {
            this.collectionName = collectionName;
            this.wsClient = wsClient;
        }

        public async Task<IEnumerable<T>> GetAsync(CancellationToken ct)
        {
            var collection = new List<T>();
            // A new GUID per call keeps concurrent calls from reading each other's replies.
            var context = Guid.NewGuid().ToString();

            // Subscribed before the begin request is sent, so a reply that arrives quickly is not
            // missed.
            wsClient.MessageReceived += WsClient_MessageReceived;
            try
            {
                var messageQueue = new DataQueue<SecureEntryWsEnvelope>();
                if (!messageQueues.TryAdd(context, messageQueue))
                    throw new InvalidOperationException("Message queue for context already exists");

                await SendBeginSessionAsync(context, ct);
                
                bool isComplete = false;
                while (!isComplete)
                {
                    var envelope = await messageQueue.DequeueAsync(ct);
                    // An error code in any reply aborts the whole fetch; items gathered so far are
                    // discarded.
                    if (!MessageCodes.IsSuccess(envelope.Code))
                        throw new SecureEntryWsException("The server returned an error. Error code: " + envelope.Code);

                    switch (envelope.Type)
                    {
                        // Each resources batch is acked before the loop reads the next reply, e.g.
                        // three batches mean three acks and three AddRange calls.
                        case SecureEntryWsMessageTypes.CollectionGetResourcesResponse:
                            var resources = await HandleResourceResponseAsync(envelope, ct);
                            collection.AddRange(resources);
                            break;
                        case SecureEntryWsMessageTypes.CollectionGetEndResponse:
                            isComplete = true;
                            break;
                        // The begin response carries nothing needed here and is only skipped.
                        case SecureEntryWsMessageTypes.CollectionGetBeginResponse:
                            break;
                        default:
                            throw new InvalidOperationException("The server returned an unexpected message type (" + envelope.Type + ") for this context");
                    }
                }
                return collection;
            }
            catch (Exception)
            {
                // If the socket dropped, any failure, including a cancelled dequeue, is reported
                // as a closed connection; otherwise the original exception is rethrown.
                if (!wsClient.IsConnected)
                    throw new SecureEntryWsException("Connection closed unexpectedly");
                else
                    throw;
            }
            finally
            {
                wsClient.MessageReceived -= WsClient_MessageReceived;
                // Removing the entry keeps later replies for this context out before its queue is
                // disposed.
                messageQueues.TryRemove(context, out var envelopeQueue);
                envelopeQueue.Dispose();
            }
        }

        #region Private methods

        private async Task SendBeginSessionAsync(string context, CancellationToken ct)
        {
            var data = new CollectionBeginRequestData("/" + collectionName);
            await SecureEntryWsClient.Instance.SendMessageAsync<CollectionBeginRequestData>(SecureEntryWsMessageTypes.CollectionGetBeginRequest, data, context, ct: ct);
        }

        private async Task<List<T>> HandleResourceResponseAsync(SecureEntryWsEnvelope envelope, CancellationToken ct)
        {
            var response = new Response(envelope.Data, envelope.Code);
            // Data is parsed as a resources response of T, giving the items and the ackId the
            // server expects back.
            var data = response.GetData<CollectionResourcesResponseData<T>>();
            // The ack reuses the reply's context so it is tied to this stream.
            await SecureEntryWsClient.Instance.SendMessageAsync<CollectionResourcesAckData>(SecureEntryWsMessageTypes.CollectionGetResourcesAck, new CollectionResourcesAckData(data.AckId), envelope.Context, ct: ct);
            return data.Resources;
        }

        private void WsClient_MessageReceived(object? sender, MessageReceivedEventArgs e)
        {
            // Messages without a context or with an unknown one are ignored here; Wait blocks the
            // client's receive loop until the item is queued.
            if (!string.IsNullOrEmpty(e.Envelope.Context) && messageQueues.TryGetValue(e.Envelope.Context, out var messageQueue))
                messageQueue.EnqueueAsync(e.Envelope).Wait();
        }

        #endregion Private methods

        #region IDisposable Support

        /// <summary>
        /// Disposes queues still registered, such as those of calls in progress, and clears the
        /// map; repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var queue in messageQueues)
                    {
                        queue.Value.Dispose();
                    }
                    messageQueues.Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
