/*
 * Carries the message, its destination and its sender from MessageListener's platform callback to
 * OnNewMessage handlers; the values are read-only after construction.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    internal class NewMessageEventArgs : EventArgs
    {
        public NewMessageEventArgs(Message message, FQID destination, FQID sender)
        {
            Message = message;
            Destination = destination;
            Sender = sender;
        }
        public Message Message { get; }
        public FQID Destination { get; }
        public FQID Sender { get; }
    }
}
