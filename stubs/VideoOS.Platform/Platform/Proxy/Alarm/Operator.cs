// Stand-in for the VMS SDK (VideoOS.*): how a filter condition compares. See the README.
namespace VideoOS.Platform.Proxy.Alarm
{
    public enum Operator
    {
        Equals,
        NotEquals,
        Contains
    }
}
