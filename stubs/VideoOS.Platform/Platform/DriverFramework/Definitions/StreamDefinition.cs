// Stand-in for the VMS SDK (VideoOS.*): a stream of a device (the drivers here list none). See the README.
namespace VideoOS.Platform.DriverFramework.Definitions
{
    public class StreamDefinition
    {
    }
}
