// Stand-in for the VMS SDK (VideoOS.*): how prominently the Smart Client shows a SmartClientMessageData. See the README.
namespace VideoOS.Platform.Messaging
{
    public enum SmartClientMessageDataPriority
    {
        Normal
    }
}
