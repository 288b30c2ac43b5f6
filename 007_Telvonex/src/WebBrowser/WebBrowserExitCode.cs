/*
 * Exit codes the browser process reports: zero for success, negative values for general, argument
 * and relaunch failures.
 */
namespace Telvonex.WebBrowser
{
    internal class WebBrowserExitCode
    {
        public static int Success { get { return 0; } }
        public static int Error { get { return -1; } }
        public static int ArgumentError { get { return -2; } }
        public static int RelaunchError { get { return -3; } }
    }
}
