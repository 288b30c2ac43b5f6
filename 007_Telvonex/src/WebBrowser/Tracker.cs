/*
 * Process-wide tracker. Instance starts as the factory default, and Init replaces it with a
 * tracker built for the given prefix, configured and given global properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Telvonex.WebBrowser
{
    [Localizable(false)]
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
