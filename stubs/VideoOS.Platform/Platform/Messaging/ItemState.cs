// Stand-in for the VMS SDK (VideoOS.*): the current state of one item, as the event server reports it ("Responding", "Not Responding", ...). See the README.
namespace VideoOS.Platform.Messaging
{
    public class ItemState
    {
        public FQID FQID { get; set; }

        public string State { get; set; }
    }
}
