// Stand-in for the VMS SDK (VideoOS.*): whether a speaker stream took the frame it was sent. See the README.
namespace VideoOS.Platform.DriverFramework.Data
{
    public enum SpeakerStreamStatus
    {
        NotReady,
        Ready
    }
}
