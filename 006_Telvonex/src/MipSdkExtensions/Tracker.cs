/*
 * Holds the process-wide tracker, which defaults to the factory instance until Init replaces it
 * with one built for the prefix, then configured and given global properties.
 */
extern alias SdkLog;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using System.ComponentModel;

namespace Telvonex.MipSdkExtensions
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
