using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Communicator is used to connect to a specific <see cref="Message"/> server.
    /// It will initiate connection and handle the communication with a Message server.
    /// It's a singleton for each <see cref="ServerId"/>.
    /// </summary>
    internal class Communicator
    {
        #region Instance handling

        private static object instanceLock = new object();
        private static Dictionary<ServerId, Communicator> instanceMap = new Dictionary<ServerId, Communicator>();

        /// <summary>
        /// This will get (or create) a communicator for the corresponding server id.
        /// </summary>
        /// <param name="serverId">A recorder id.</param>
        /// <returns>Communicator matching the server id.</returns>
        public static Communicator GetInstance(ServerId serverId)
        {
            // One communicator per ServerId across the process; both the map and
            // MessageCommunicationManager.Start run only once per id.
            lock (instanceLock)
            {
                if (!instanceMap.TryGetValue(serverId, out var communicator))
                {
                    communicator = new Communicator(serverId);
                    instanceMap[serverId] = communicator;
                }

                return communicator;
            }
        }
        #endregion

        private ServerId serverId;
        private Communicator(ServerId serverId)
        {
            this.serverId = serverId;

            MessageCommunicationManager.Start(serverId);
            // Subscribes to the shared MessageCommunication instance for this server; the handler
            // is never detached.
            MessageCommunication.ConnectionStateChangedEvent += MessageCommunication_ConnectionStateChangedEvent;
        }

        public event EventHandler OnConnectedStateChanged;

        public bool IsConnected => MessageCommunication != null && MessageCommunication.IsConnected;
        /// <summary>
        /// Looked up on every access, so it stays null until the manager has an instance for this
        /// server.
        /// </summary>
        private MessageCommunication MessageCommunication => MessageCommunicationManager.Get(serverId);

        private object messageFilterLock = new object();
        private Dictionary<string, MessageFilterInfo> messageFilterMap = new Dictionary<string, MessageFilterInfo>();

        /// <summary>
        /// Adds a subscriber for all messages with matching message id.
        /// </summary>
        /// <param name="messageId">Message id.</param>
        /// <param name="messageReceiver">Delegate to call when a message is received.</param>
        public void AddFilter(string messageId, MessageReceiver messageReceiver)
        {
            // Without a connection the subscription is dropped silently, not queued.
            if (MessageCommunication == null)
                return;

            lock (messageFilterLock)
            {
                if (!messageFilterMap.TryGetValue(messageId, out var messageFilterInfo))
                {
                    // One bus filter per message id; further receivers for the same id share it
                    // through HandleMessage.
                    var filter = MessageCommunication.RegisterCommunicationFilter(HandleMessage, new CommunicationIdFilter(messageId));
                    messageFilterMap.Add(messageId, new MessageFilterInfo(filter));
                }

                // Duplicates are allowed; adding the same delegate twice makes it run twice per
                // message and requires two removals.
                messageFilterMap[messageId].MessageReceivers.Add(messageReceiver);
            }
        }

        /// <summary>
        /// Clears the subscriber that matches this message id and delegate.
        /// </summary>
        /// <param name="messageId">Message id.</param>
        /// <param name="messageReceiver">Delegate to remove as a subscriber/receiver.</param>
        public void RemoveFilter(string messageId, MessageReceiver messageReceiver)
        {
            lock (messageFilterLock)
            {
                if (messageFilterMap.TryGetValue(messageId, out var messageFilterInfo))
                {
                    // List.Remove takes out only one occurrence of the delegate.
                    messageFilterInfo.MessageReceivers.Remove(messageReceiver);

                    //If this is the last subscriber to this message id, clear filter
                    if (messageFilterInfo.MessageReceivers.Count == 0)
                    {
                        if (MessageCommunication != null)
                        {
                            // If the connection is gone, the bus filter is not unregistered, but
                            // the map entry is still dropped.
                            MessageCommunication.UnRegisterCommunicationFilter(messageFilterInfo.CommunicationObjectFilter);
                        }
                        messageFilterMap.Remove(messageId);
                    }
                }
            }
        }

        /// <summary>
        /// Transmits a message from this client User Process.
        /// </summary>
        /// <param name="message">Message to send.</param>
        /// <param name="destinationEndPoint">The receiver or null, if the message should be broadcasted.</param>
        public void TransmitMessage(Message message, FQID destinationEndPoint = null)
        {
            MessageCommunication?.TransmitMessage(message, destinationEndPoint, null, MessageCommunicationManager.EndPointFQID);
        }

        private object HandleMessage(Message message, FQID destination, FQID sender)
        {
            try
            {
                // Receivers run under the lock, so a receiver that adds or removes a filter on
                // another thread waits until the dispatch finishes.
                lock (messageFilterLock)
                {
                    //Find the subscribers that is subscribing on this message id and call them
                    if (messageFilterMap.TryGetValue(message.MessageId, out var messageFilterInfo))
                    {
                        foreach (var receiver in messageFilterInfo.MessageReceivers)
                        {
                            receiver(message, destination, sender);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in one receiver stops the remaining receivers for that message.
                Log.Error("Error handling message. " + ex.Message);
            }

            return null;
        }

        private void MessageCommunication_ConnectionStateChangedEvent(object sender, EventArgs e)
        {
            try
            {
                var hostname = serverId.ServerHostname;

                // Both branches raise the same event; subscribers must read IsConnected to learn
                // the new state.
                if (MessageCommunication != null && !MessageCommunication.IsConnected)
                {
                    OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracking.Tracker.Instance.TrackError("ConnectionStateChangedEvent Failed", ex);
            }
        }
    }
}
