// Stand-in for the VMS SDK (VideoOS.*): the item an event comes from. See the README.
namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
    }
}
