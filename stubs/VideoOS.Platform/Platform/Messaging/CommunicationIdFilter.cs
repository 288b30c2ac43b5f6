// Stand-in for the VMS SDK (VideoOS.*): selects the messages of one id for a message-communication filter. See the README.
namespace VideoOS.Platform.Messaging
{
    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }

        public bool Matches(Message message) => MessageId == null || message.MessageId == MessageId;
    }
}
