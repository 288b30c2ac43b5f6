// Stand-in for the VMS SDK (VideoOS.*): the header of an event (its source). See the README.
namespace VideoOS.Platform.Data
{
    public class EventHeader
    {
        public EventSource Source { get; set; }
        public string Message { get; set; }
    }
}
