/*
 * Holds the process-wide tracker: Instance starts as the factory's default, and Init replaces it
 * with one created for a prefix, configured with the given error handling and given global
 * properties.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;
using static System.Reflection.Assembly;
using System.ComponentModel;
namespace Telvonex.AudioManagerProDriver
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
