/*
 * Streams a collection to the server as an import session over the WebSocket client, sending one
 * resource at a time. ImportAsync tags the import with a fresh GUID context and registers a queue
 * for it. The MessageReceived handler routes incoming envelopes with that context into the queue.
 * After a begin request, each item is sent, and its resourcesAck must be read from the queue
 * before the next item goes out. An end request closes the session, and Dispose releases any
 * queues still registered.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections.Import;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class ImportCollectionService<T> : IImportCollectionService<T>, IDisposable
    {
        /// <summary>
        /// Maps an import context to the queue holding that import's replies; an entry exists only
        /// while its ImportAsync call runs.
        /// </summary>
        private readonly ConcurrentDictionary<string, DataQueue<SecureEntryWsEnvelope>> messageQueues = new ConcurrentDictionary<string, DataQueue<SecureEntryWsEnvelope>>();
        private readonly string collectionName;
        private readonly IWsClient wsClient;
        private bool disposedValue;

        public ImportCollectionService(string collectionName, IWsClient wsClient)
        {
            this.collectionName = collectionName;
            this.wsClient = wsClient;
        }

        public async Task ImportAsync(IEnumerable<T> collection, CancellationToken ct)
        {
            string context = Guid.NewGuid().ToString();
            // The handler is subscribed before the queue is registered, so envelopes that arrive
            // before TryAdd find no queue and are dropped.
            wsClient.MessageReceived += WsClient_MessageReceived;
            try
            {
                DataQueue<SecureEntryWsEnvelope> messageQueue = new DataQueue<SecureEntryWsEnvelope>();
                if (!messageQueues.TryAdd(context, messageQueue))
                {
                    throw new InvalidOperationException("Message queue for context already exists");
                }

                await RequestBeginSessionAsync(context, ct);

                // Sequence number sent as the ack id: the first item goes out as "0", the second
                // as "1", and so on.
                int ackId = 0;
                foreach (T item in collection)
                {
                    await wsClient.SendMessageAsync("collection.streamingImport.resources", new CollectionResourcesData<T>(new List<T> { item }, ackId.ToString()), context, null, ct);
                    // Message must be received before continuing with sending the next resource message.
                    SecureEntryWsEnvelope envelope = await messageQueue.DequeueAsync(ct);
                    // Anything other than the ack aborts the import, because this queue only ever
                    // holds replies tagged with this import's context.
                    if (envelope.Type != "collection.streamingImport.resourcesAck")
                    {
                        throw new InvalidOperationException($"The server returned an unexpected message type ({envelope.Type}) for this context");
                    }

                    if (!MessageCodes.IsSuccess(envelope.Code))
                    {
                        throw new SecureEntryWsException($"The server returned an error. Error code: {envelope.Code}");
                    }
                    Response response = new Response(envelope.Data, envelope.Code);
                    // The ack must echo the id just sent: after item 2 is sent with id "2", an ack
                    // carrying "1", or carrying no data, fails here.
                    if (response.GetData<CollectionResourcesAckData>()?.Id != ackId.ToString())
                    {
                        throw new InvalidOperationException("Mismatching ackId received");
                    }
                    ackId++;
                }

                await RequestEndSessionAsync(context, ct);
            }
            catch (Exception)
            {
                // A failure after the socket has dropped is reported as a connection error; any
                // other failure is rethrown with its original stack.
                if (wsClient.IsConnected == false)
                {
                    throw new SecureEntryWsException("Connection closed unexpectedly");
                }
                throw;
            }
            finally
            {
                // Unsubscribing and unregistering the queue on every exit path means later
                // envelopes for this context are ignored.
                wsClient.MessageReceived -= WsClient_MessageReceived;
                messageQueues.TryRemove(context, out DataQueue<SecureEntryWsEnvelope> queue);
                queue.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (KeyValuePair<string, DataQueue<SecureEntryWsEnvelope>> keyValuePair in messageQueues)
                    {
                        keyValuePair.Value.Dispose();
                    }
                    messageQueues.Clear();
                }

                disposedValue = true;
            }
        }

        private async Task RequestBeginSessionAsync(string context, CancellationToken ct)
        {
            // The begin request names the collection as a path, so "doors" becomes "/doors".
            CollectionBeginRequestData data = new CollectionBeginRequestData($"/{collectionName}");
            await SecureEntryWsClient.Instance.RequestAsync("collection.streamingImport.beginRequest", data, ct);
        }

        private async Task RequestEndSessionAsync(string context, CancellationToken ct)
        {
            await SecureEntryWsClient.Instance.RequestAsync<object>("collection.streamingImport.endRequest", null, ct);
        }

        private void WsClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // Envelopes without a context, or for a context no import is waiting on, are left
            // alone here.
            if (!string.IsNullOrEmpty(e.Envelope.Context) && messageQueues.TryGetValue(e.Envelope.Context, out DataQueue<SecureEntryWsEnvelope> messageQueue))
            {
                // The event handler is synchronous, so it blocks the calling thread until the
                // enqueue completes.
                messageQueue.EnqueueAsync(e.Envelope).Wait();
            }
        }
    }
}
