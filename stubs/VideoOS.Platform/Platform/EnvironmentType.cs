// Stand-in for the VMS SDK (VideoOS.*): which VMS program a plug-in runs in (set by the host). See the README.
namespace VideoOS.Platform
{
    public enum EnvironmentType
    {
        Administration,
        SmartClient,
        Service,
        Standalone
    }
}
