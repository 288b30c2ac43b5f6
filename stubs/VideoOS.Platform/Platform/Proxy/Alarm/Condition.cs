// Stand-in for the VMS SDK (VideoOS.*): one condition of an event filter (what is compared, how, with which value). See the README.
namespace VideoOS.Platform.Proxy.Alarm
{
    public class Condition
    {
        public Target Target { get; set; }

        public Operator Operator { get; set; }

        public object Value { get; set; }
    }
}
