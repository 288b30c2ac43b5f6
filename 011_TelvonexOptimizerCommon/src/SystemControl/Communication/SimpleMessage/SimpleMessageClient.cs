/*
 * Pairs requests with their replies on one message id, using a fresh GUID cookie for each call.
 * Each call registers a DataQueue under its cookie, transmits a Request envelope and waits on the
 * queue. HandleMessage, called by the Communicator, pushes each Response or Error envelope with a
 * known cookie into that queue. However a call ends, its queue is removed and disposed, and a
 * Cancel envelope closes the request on the server. The filter stays registered until Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Sends requests to a SimpleMessageServer on one message id of the master site's message
    /// communication and reads its responses. A server error becomes a SimpleMessageClientException.
    /// </summary>
    [Localizable(false)]
    public class SimpleMessageClient<T> : IDisposable
    {
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(30);

        private readonly string messageId;
        private readonly Communicator communicator;
        /// <summary>
        /// Keyed by cookie. An entry lives only while its request call runs, so replies for
        /// finished or unknown cookies are dropped.
        /// </summary>
        private readonly ConcurrentDictionary<string, DataQueue<(SimpleMessageEnvelope Envelope, FQID Sender)>> pendingRequests =
            new ConcurrentDictionary<string, DataQueue<(SimpleMessageEnvelope, FQID)>>();
        private bool disposedValue;

        public SimpleMessageClient(string messageId)
        {
            this.messageId = messageId;
            communicator = Communicator.GetInstance(EnvironmentManager.Instance.MasterSite.ServerId);
            communicator.AddFilter(messageId, HandleMessage);
        }

        /// <summary>
        /// Returns the first response; a server that does not answer within the response timeout
        /// gives a TimeoutException.
        /// </summary>
        public async Task<T> RequestAsync(FQID destination, T data, CancellationToken ct = default)
        {
            T result = default(T);
            // The callback returns true on the first part, which ends the shared loop; the
            // 30-second timeout applies to that single wait.
            await RequestAsync(destination, data, ResponseTimeout, response =>
            {
                result = response;
                return true;
            }, ct);
            return result;
        }

        /// <summary>
        /// Hands each response part to the callback until the token is cancelled; the server is then
        /// told to stop.
        /// </summary>
        public async Task RequestStreamAsync(FQID destination, T data, Action<T> onResponse, CancellationToken ct = default)
        {
            try
            {
                // Returning false keeps the loop waiting. With the infinite timeout, the loop ends
                // only by cancellation, a server error or an exception from the callback.
                await RequestAsync(destination, data, Timeout.InfiniteTimeSpan, response =>
                {
                    onResponse(response);
                    return false;
                }, ct);
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
            }
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                disposedValue = true;
                communicator.RemoveFilter(messageId, HandleMessage);
            }
        }

        private async Task RequestAsync(FQID destination, T data, TimeSpan timeout, Func<T, bool> onResponse, CancellationToken ct)
        {
            // Fails before a cookie is registered or anything is sent.
            if (!communicator.IsConnected)
            {
                throw new InvalidOperationException("No connection to the message communication of the site");
            }

            var cookie = Guid.NewGuid().ToString();
            var responses = new DataQueue<(SimpleMessageEnvelope, FQID)>();
            pendingRequests[cookie] = responses;
            try
            {
                communicator.TransmitMessage(new Message(messageId, new SimpleMessageEnvelope(SimpleMessageEnvelope.EnvelopeType.Request, cookie, data)), destination);
                while (true)
                {
                    // isReceived is false when the wait ran out with nothing queued, for example
                    // after 30 seconds in RequestAsync.
                    var (isReceived, (envelope, sender)) = await responses.TryDequeueAsync(timeout, ct);
                    if (!isReceived)
                    {
                        throw new TimeoutException($"No response on {messageId} within {timeout.TotalSeconds} seconds");
                    }
                    if (envelope.Type == SimpleMessageEnvelope.EnvelopeType.Error)
                    {
                        // The error is keyed by the replying end point, or by the destination when
                        // the sender is null.
                        throw new SimpleMessageClientException(
                            $"The server reported an error: {envelope.Error.Message}",
                            new Dictionary<FQID, SimpleMessageError> { { sender ?? destination, envelope.Error } });
                    }
                    if (onResponse((T)envelope.Data))
                    {
                        return;
                    }
                }
            }
            finally
            {
                // Removing the cookie before disposing the queue stops new replies from being
                // routed to it. A reply that already found the queue meets ObjectDisposedException
                // in HandleMessage.
                pendingRequests.TryRemove(cookie, out _);
                responses.Dispose();
                // The server keeps a request open until it is told to stop.
                communicator.TransmitMessage(new Message(messageId, new SimpleMessageEnvelope(SimpleMessageEnvelope.EnvelopeType.Cancel, cookie)), destination);
            }
        }

        private object HandleMessage(Message message, FQID destination, FQID sender)
        {
            if (message.Data is SimpleMessageEnvelope envelope
                && (envelope.Type == SimpleMessageEnvelope.EnvelopeType.Response || envelope.Type == SimpleMessageEnvelope.EnvelopeType.Error)
                && pendingRequests.TryGetValue(envelope.Cookie, out var responses))
            {
                try
                {
                    responses.Enqueue((envelope, sender));
                }
                catch (ObjectDisposedException)
                {
                    // The request ended meanwhile.
                }
            }
            return null;
        }
    }
}
