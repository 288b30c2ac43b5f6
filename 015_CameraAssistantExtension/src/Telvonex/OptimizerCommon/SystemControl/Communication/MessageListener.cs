/*
 * Shares one receiver registration with EnvironmentManager per message id across callers and
 * counts how many times Create handed it out. Create registers a MessageIdFilter on first use and
 * otherwise increments the count. Release decrements the count and, when it drops below one,
 * unregisters the listener and forgets it. Incoming messages are forwarded as NewMessageEventArgs
 * through OnNewMessage.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using Telvonex.LoggerRegistryConfig;


namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    internal class MessageListener
    {
        private static readonly Dictionary<string, int> RefCounts = new Dictionary<string, int>();
        private static readonly Dictionary<string, MessageListener> ListenersDict = new Dictionary<string, MessageListener>();

        /// <summary>
        /// The registration object returned by RegisterReceiver, kept so Release can unregister it.
        /// </summary>
        private readonly object messageReceiver;

        private MessageListener(MessageIdFilter filter)
        {
            messageReceiver = EnvironmentManager.Instance.RegisterReceiver(MessageHandler, filter);
        }

        /// <summary>
        /// Handlers attach to the shared instance, so every holder of that id's listener receives
        /// every matching message.
        /// </summary>
        public event EventHandler<NewMessageEventArgs> OnNewMessage;

        /// <summary>
        /// Example: two Create calls for one id set the count to 2; the first Release keeps the
        /// receiver registered and the second removes it.
        /// </summary>
        public static MessageListener Create(string messageId)
        {
            if (!ListenersDict.ContainsKey(messageId))
            {
                var messageFilter = new MessageIdFilter(messageId);
                var messageListener = new MessageListener(messageFilter);
                ListenersDict.Add(messageId, messageListener);
                RefCounts.Add(messageId, 1);
                return ListenersDict[messageId];
            }

            RefCounts[messageId]++;

            return ListenersDict[messageId];
        }

        public static void Release(string messageId)
        {
            if (!RefCounts.ContainsKey(messageId))
            {
                //The if the RefCount is not existing the instance has already been cleared
                return;
            }
            RefCounts[messageId]--;

            if (RefCounts[messageId] < 1)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(ListenersDict[messageId].messageReceiver);
                ListenersDict.Remove(messageId);
                RefCounts.Remove(messageId);
            }
        }

        private object MessageHandler(Message message, FQID destination, FQID sender)
        {
            // Handler exceptions are logged and swallowed, and null is returned to the platform as
            // the reply.
            try
            {
                OnNewMessage?.Invoke(this, new NewMessageEventArgs(message, destination, sender));
            }
            catch (Exception ex)
            {
                Log.Error("Error handling message. " + ex.Message);
            }

            return null;
        }
    }
}
