// Stand-in for the VMS SDK (VideoOS.*): the driver framework's log; the stand-in writes to the trace. See the README.

namespace VideoOS.Platform.DriverFramework.Utilities
{
    public static class Toolbox
    {
        public static class Log
        {
            public static void LogError(string source, string text)
            {
                System.Diagnostics.Trace.WriteLine("ERROR driver " + source + ": " + text);
            }

            public static void Trace(string text)
            {
                System.Diagnostics.Trace.WriteLine("driver: " + text);
            }
        }
    }
}
