/*
 * Carries one batch of Secure Entry data to event handlers: either a door state batch or a general
 * event batch.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System;

namespace Telvonex.EventServer.SecureEntry.Util
{
    internal class SecureEntryEventsReceivedArgs : EventArgs
    {
        public SecureEntryEventsReceivedArgs(DoorStateEventBatchData doorStateBatch)
        {
            DoorStateBatch = doorStateBatch;
        }

        public SecureEntryEventsReceivedArgs(EventBatchData eventBatch)
        {
            EventBatch = eventBatch;
        }

        /// <summary>
        /// Each constructor sets only one of these two properties, and the other stays null.
        /// </summary>
        public DoorStateEventBatchData DoorStateBatch { get; }
        public EventBatchData EventBatch { get; }
    }
}
