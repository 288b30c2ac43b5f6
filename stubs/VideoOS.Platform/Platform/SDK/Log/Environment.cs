// Stand-in for the VMS SDK (VideoOS.*): the log part of the SDK environment; the log client writes to the site's
// audit log once the program has it. See the README.
namespace VideoOS.Platform.SDK.Log
{
    public static class Environment
    {
        public static void Initialize()
        {
        }
    }
}
