/*
 * Keeps one process-wide tracker. Instance starts as the factory's tracker, and Init replaces it
 * with one built for the prefix, then configures it and adds the global properties.
 * TrackTaskResult passes whatever Instance holds at the call to the helper.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace CameraAssistantExtension
{
    [Localizable(false)]
    internal class Tracker
    {
        /// <summary>
        /// Starts as the factory instance so that calls made before Init still have a tracker.
        /// </summary>
        public static ITracker Instance { get; private set; } = TrackerFactory.Instance;

        public static void Init(string prefix, bool throwOnError = true)
        {
            Instance = TrackerHelper.Init(prefix);
            TrackerHelper.Configure(Instance, throwOnError);
            TrackerHelper.AddGlobalProperties(Instance);
        }

        /// <summary>
        /// Before Init has run, this reports through the factory tracker.
        /// </summary>
        public static void TrackTaskResult(Task continuationAction, string description = null, Action postAction = null)
        {
            TrackerHelper.TrackTaskResult(Instance, continuationAction, description, postAction);
        }
    }
}
