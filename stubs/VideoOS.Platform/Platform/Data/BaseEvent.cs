// Stand-in for the VMS SDK (VideoOS.*): an event of the VMS (the one that fired a rule, or a new event). See the README.
namespace VideoOS.Platform.Data
{
    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }
}
