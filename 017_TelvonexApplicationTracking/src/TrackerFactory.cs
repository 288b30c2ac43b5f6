using System.Net;
using System.Reflection;

namespace Telvonex.ApplicationTracking
{
    /// <summary>
    /// Holds the process-wide tracker. Before Init, <see cref="Instance"/> is a tracker without
    /// prefix, so callers never meet a null tracker.
    /// </summary>
    public static class TrackerFactory
    {
        public static bool Enabled { get; set; }

        public static ITracker Instance { get; private set; } = new LogTracker(string.Empty);

        public static void Init(string analyticsId, string prefix, string installationId, Assembly assembly, IWebProxy proxy = null)
        {
            Init(new TrackerConfiguration(analyticsId), prefix, installationId, assembly, proxy);
        }

        public static void Init(TrackerConfiguration configuration, string prefix, string installationId, Assembly assembly, IWebProxy proxy = null)
        {
            var tracker = new LogTracker(prefix);
            tracker.SetProperty("InstallationId", installationId);
            tracker.SetProperty("Application", assembly?.GetName().Name);
            tracker.SetProperty("ApplicationVersion", assembly?.GetName().Version?.ToString());
            Instance = tracker;
        }
    }
}
