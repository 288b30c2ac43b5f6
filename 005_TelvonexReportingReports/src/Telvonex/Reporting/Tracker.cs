/*
 * Holds one lazily created ITracker shared by the reporting code: the first read of Instance calls
 * Init, which creates the tracker through TrackerHelper, configures it and adds global properties.
 */
using System.ComponentModel;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.Reporting
{
    [Localizable(false)]
    internal class Tracker
    {
        private static ITracker instance;

        public static ITracker Instance
        {
            get
            {
                if (instance == null)
                {
                    Init();
                }
                return instance;
            }
        }

        private static void Init(bool throwOnError = true)
        {
            instance = TrackerHelper.Init(string.Empty);
            TrackerHelper.Configure(instance, throwOnError);
            TrackerHelper.AddGlobalProperties(instance);
        }
    }
}
