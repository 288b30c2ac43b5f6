/*
 * Holds the process-wide tracker, which starts as the factory's instance. Init replaces it with
 * one built for the given prefix, then configures it and adds global properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace PelreTro
{
    [System.ComponentModel.Localizable(false)]
    internal class Tracker
    {
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            // throwOnError is passed through, so by default configuration failures raise
            // exceptions.
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }
    }
}
