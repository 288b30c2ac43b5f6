// Stand-in for the VMS SDK (VideoOS.*): a message between plug-ins and the VMS (id, data, reason). See the README.
using System;

namespace VideoOS.Platform.Messaging
{
    [Serializable]
    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public Message(string messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }

        public Message(string messageId, FQID relatedFQID, object data)
        {
            MessageId = messageId;
            RelatedFQID = relatedFQID;
            Data = data;
        }

        public string MessageId { get; set; }

        public object Data { get; set; }

        public FQID RelatedFQID { get; set; }

        /// <summary>Why a request failed (set by the VMS on an answer without data).</summary>
        public string Reason { get; set; }

        public override string ToString() => MessageId;
    }
}
