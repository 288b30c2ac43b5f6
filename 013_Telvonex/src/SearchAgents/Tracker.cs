/*
 * Holds the shared tracker used by the search agents. It defaults to TrackerFactory.Instance until
 * Init replaces it with a tracker built for a prefix, configured, and given global properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using System.ComponentModel;

namespace  Telvonex.SearchAgents
{
    [Localizable(false)]
    class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }
    }
}
