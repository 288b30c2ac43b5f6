/*
 * Holds the process-wide tracker; it defaults to the factory's instance until Init replaces it
 * with a prefixed tracker, then configures it and adds global properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using System.Diagnostics.CodeAnalysis;

namespace Telvonex.EventServer
{
    [System.ComponentModel.Localizable(false)]
    internal class Tracker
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
