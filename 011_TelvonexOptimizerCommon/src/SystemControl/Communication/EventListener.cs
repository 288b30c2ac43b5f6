/*
 * Shares one subscription per message id on the master site's Communicator among all callers of
 * Create for that id. The first Create builds the listener, which registers its filter and
 * connection-state handler. Each Create counts up, and Release counts down; at zero, Release
 * unregisters both handlers and forgets the id. Incoming messages and connection changes are
 * raised again as OnNewEvent and OnConnectedStateChanged, with the listener as sender.
 */
using System;
using System.Collections.Generic;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Receives one message id from the master site's event server. Create and Release are
    /// counted per message id; the listener is dropped with the last Release.
    /// </summary>
    internal class EventListener
    {
        private static readonly object ListenersLock = new object();
        /// <summary>
        /// Holds a count for exactly the ids in ListenersDict; Create and Release add and remove
        /// both entries together under ListenersLock.
        /// </summary>
        private static readonly Dictionary<string, int> RefCounts = new Dictionary<string, int>();
        private static readonly Dictionary<string, EventListener> ListenersDict = new Dictionary<string, EventListener>();

        private readonly string messageId;
        private readonly Communicator communicator;

        private EventListener(string messageId)
        {
            this.messageId = messageId;
            communicator = Communicator.GetInstance(EnvironmentManager.Instance.MasterSite.ServerId);
            communicator.AddFilter(messageId, MessageHandler);
            communicator.OnConnectedStateChanged += Communicator_OnConnectedStateChanged;
        }

        public event EventHandler<NewMessageEventArgs> OnNewEvent;

        public event EventHandler OnConnectedStateChanged;

        public bool IsConnected => communicator.IsConnected;

        public static EventListener Create(string messageId)
        {
            lock (ListenersLock)
            {
                if (!ListenersDict.TryGetValue(messageId, out var listener))
                {
                    listener = new EventListener(messageId);
                    ListenersDict.Add(messageId, listener);
                    RefCounts.Add(messageId, 0);
                }

                // Counts the caller even when the listener already existed. Two Creates for one id
                // return the same instance with count 2, so it survives the first Release.
                RefCounts[messageId]++;
                return listener;
            }
        }

        public static void Release(string messageId)
        {
            lock (ListenersLock)
            {
                // A Release for an id that was never created, or was already released to zero,
                // does nothing.
                if (!RefCounts.ContainsKey(messageId))
                {
                    return;
                }

                if (--RefCounts[messageId] < 1)
                {
                    var listener = ListenersDict[messageId];
                    listener.communicator.RemoveFilter(messageId, listener.MessageHandler);
                    listener.communicator.OnConnectedStateChanged -= listener.Communicator_OnConnectedStateChanged;
                    ListenersDict.Remove(messageId);
                    RefCounts.Remove(messageId);
                }
            }
        }

        private object MessageHandler(Message message, FQID destination, FQID sender)
        {
            try
            {
                OnNewEvent?.Invoke(this, new NewMessageEventArgs(message, destination, sender));
            }
            catch (Exception ex)
            {
                // A handler exception is logged here instead of going back to the Communicator.
                // Handlers after the failing one get no call for this message.
                Log.Error($"Error handling {messageId} message. " + ex.Message);
            }

            return null;
        }

        private void Communicator_OnConnectedStateChanged(object sender, EventArgs e)
        {
            OnConnectedStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
