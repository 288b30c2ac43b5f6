// Stand-in for the VMS SDK (VideoOS.*): the conditions an event line must all meet to be returned. See the README.
namespace VideoOS.Platform.Proxy.Alarm
{
    public class EventFilter
    {
        public Condition[] Conditions { get; set; } = new Condition[0];
    }
}
