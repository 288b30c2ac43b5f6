/*
 * Keeps one OpenRequest per cookie for each Request envelope received on the message id, holding
 * the sender and a CancellationTokenSource. When the payload is a T, it raises OnMessageReceived
 * with that token. Responses and errors go back through the same Communicator to the source
 * recorded for their cookie, and can be sent after the event handler returns. A Cancel envelope,
 * or Dispose for all requests, removes the entry and cancels its token, so handlers still working
 * see the cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    /// <summary>
    /// Answers requests sent by SimpleMessageClient on one message id of the master site's message
    /// communication. A request may get several response parts; it stays open until the client
    /// cancels it.
    /// </summary>
    [Localizable(false)]
    public class SimpleMessageServer<T> : IDisposable
    {
        private readonly string messageId;
        private readonly Communicator communicator;
        /// <summary>
        /// Entries are added on Request and removed on Cancel or Dispose; a repeated cookie
        /// replaces the earlier entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, OpenRequest> openRequests = new ConcurrentDictionary<string, OpenRequest>();
        private bool disposedValue;

        public SimpleMessageServer(string messageId)
        {
            this.messageId = messageId;
            communicator = Communicator.GetInstance(EnvironmentManager.Instance.MasterSite.ServerId);
            communicator.AddFilter(messageId, HandleMessage);
        }

        public event EventHandler<DataReceivedEventArgs<T>> OnMessageReceived;

        public void SendResponse(T data, string cookie, int partIndex = 0)
        {
            // partIndex travels in the envelope as given; nothing here numbers the parts.
            Send(new SimpleMessageEnvelope(SimpleMessageEnvelope.EnvelopeType.Response, cookie, data, partIndex));
        }

        /// <summary>
        /// The error code is the exception's type name unless one is given.
        /// </summary>
        public void SendError(Exception exception, string cookie, string errorCode = null)
        {
            // For example, an InvalidOperationException with no code gives ErrorCode
            // "InvalidOperationException", and its message and full ToString text go along for the
            // client.
            var error = new SimpleMessageError(errorCode ?? exception.GetType().Name, exception.Message, exception.ToString());
            Send(new SimpleMessageEnvelope(SimpleMessageEnvelope.EnvelopeType.Error, cookie, error: error));
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                disposedValue = true;
                communicator.RemoveFilter(messageId, HandleMessage);
                foreach (var cookie in openRequests.Keys)
                {
                    Close(cookie);
                }
            }
        }

        private void Send(SimpleMessageEnvelope envelope)
        {
            // The destination is the sender recorded when the request arrived.
            openRequests.TryGetValue(envelope.Cookie, out var request);
            communicator.TransmitMessage(new Message(messageId, envelope), request?.Source);
        }

        private object HandleMessage(Message message, FQID destination, FQID sender)
        {
            if (!(message.Data is SimpleMessageEnvelope envelope))
            {
                return null;
            }

            switch (envelope.Type)
            {
                case SimpleMessageEnvelope.EnvelopeType.Request:
                    // The request is registered before the event is raised, so a handler that
                    // answers at once finds its source in Send.
                    var request = new OpenRequest(sender);
                    openRequests[envelope.Cookie] = request;
                    if (envelope.Data is T data)
                    {
                        OnMessageReceived?.Invoke(this, new DataReceivedEventArgs<T>(sender, data, envelope.Cookie, request.Cancellation.Token));
                    }
                    else
                    {
                        // A payload that is not a T is only logged; its entry stays open until the
                        // client's Cancel arrives.
                        Log.Warn($"Request on {messageId} without {typeof(T).Name} data ignored");
                    }
                    break;
                case SimpleMessageEnvelope.EnvelopeType.Cancel:
                    Close(envelope.Cookie);
                    break;
            }
            return null;
        }

        private void Close(string cookie)
        {
            if (openRequests.TryRemove(cookie, out var request))
            {
                // Cancelling before disposing lets handlers that hold the token observe the
                // cancellation.
                request.Cancellation.Cancel();
                request.Cancellation.Dispose();
            }
        }

        private class OpenRequest
        {
            public OpenRequest(FQID source)
            {
                Source = source;
            }

            public FQID Source { get; }
            public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
        }
    }
}
