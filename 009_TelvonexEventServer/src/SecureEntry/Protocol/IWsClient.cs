using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    /// <summary>
    /// Contract for a single WebSocket connection that carries both one-way messages and
    /// request/response exchanges. Events and AuditLogs expose the incoming streams and audit
    /// operations. IsConnected reports the current socket state. Callers should call StartAsync
    /// before sending, since the connection settings are fixed at construction.
    /// </summary>
    internal interface IWsClient
    {
        #region *** Properties ***
        /// <summary>
        /// An event raised when a message is received from the server
        /// </summary>
        event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// An event raised when the WebSocket connection state changes
        /// </summary>
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Gets a value that indicates whether the socket is connected.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Exposes an object that raises events when new events and states are received
        /// </summary>
        ISecureEntryEventService Events { get; }

        /// <summary>
        /// Exposes an object that may be used to fetch audit log entires and push new entries to the Secure Entry infrastructure.
        /// </summary>
        ISecureEntryAuditLogService AuditLogs { get; }
        #endregion

        #region *** Methods ***
        /// <summary>
        /// Connects to the WebSocket as configured in the constructor
        /// </summary>
        Task StartAsync(CancellationToken ct = default);

        /// <summary>
        /// Sends a message of the specified type to the WebSocket
        /// </summary>
        /// <typeparam name="T">The message type</typeparam>
        /// <param name="messageType">The specified message type</param>
        /// <param name="data">The data to send</param>
        /// <param name="messageContext">An optional message context</param>
        /// <param name="connectionContext">Specifies the client connection that the message belongs to. 
        /// The purpose of this field is to enable a client to connect multiple times to the same server. As an example,
        /// the server is expected to reuse any existing session for the same user as long as the connection context is same.</param>
        /// <param name="ct">An optional cancellation token</param>
        Task SendMessageAsync<T>(
            string messageType,
            T data,
            string messageContext = null,
            string connectionContext = null,
            CancellationToken ct = default);

        /// <summary>
        /// Sends a request of the specified type to the WebSocket
        /// </summary>
        /// <typeparam name="T">The request type</typeparam>
        /// <param name="requestType">The specified message type</param>
        /// <param name="data">The data to send</param>
        /// <param name="ct">An optional cancellation token</param>
        /// <returns>Returns a response from the server</returns>
        Task<Response> RequestAsync<T>(string requestType, T data, CancellationToken ct = default);
        #endregion
    }
}
