// Stand-in for the VMS SDK (VideoOS.*): a handler of delivered messages. See the README.
namespace VideoOS.Platform.Messaging
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);
}
