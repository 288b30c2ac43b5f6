// Stand-in for the VMS SDK (VideoOS.*): a message for the Smart Client to show at the top of its window (sent as
// MessageId.SmartClient.SmartClientMessageCommand). See the README.
using System;

namespace VideoOS.Platform.Messaging
{
    public class SmartClientMessageData
    {
        /// <summary>Identifies the message for a later remove command; any object (a Guid, or a new object).</summary>
        public object MessageId { get; set; }
        public SmartClientMessageDataType MessageType { get; set; }
        public SmartClientMessageDataPriority Priority { get; set; }
        public bool IsClosable { get; set; }
        public string Message { get; set; }

        /// <summary>The text of the message's button, or null for none.</summary>
        public string ButtonText { get; set; }

        /// <summary>Called when the user clicks the button.</summary>
        public Action ButtonClicked { get; set; }
    }
}
