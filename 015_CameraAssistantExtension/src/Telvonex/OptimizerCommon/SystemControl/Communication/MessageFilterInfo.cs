/*
 * Pairs the handle that Communicator gets when it registers a message-id filter with the receivers
 * sharing it. Communicator unregisters the handle once the last receiver is removed.
 */
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    internal class MessageFilterInfo
    {
        public MessageFilterInfo(object communicationObjectFilter)
        {
            CommunicationObjectFilter = communicationObjectFilter;
            MessageReceivers = new List<MessageReceiver>();
        }

        public object CommunicationObjectFilter { get; }
        public List<MessageReceiver> MessageReceivers { get; }
    }
}
