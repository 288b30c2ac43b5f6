/*
 * Sets up logging and then tracking for an assembly, each in its own try so that a failure in one
 * does not stop the other. Logging failures are dropped silently because no log exists yet, while
 * tracking failures are written to the log.
 */
using System;
using System.Reflection;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.AudioManagerProDriver.Util
{
    public class DiagnosticsHelper
    {
        private static readonly object InitLock = new object();
        public static void InitLoggingAndTracking(Assembly assembly, bool isDriver = false)
        {
            try
            {
                InitLogging(assembly, isDriver);
            }
            catch (Exception)
            { }
            try
            {
                // throwOnError false is handed to the tracker's configuration.
                Tracker.Init("AampDriver", throwOnError: false);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to initialize tracking", ex);
            }
        }

        private static void InitLogging(Assembly assembly, bool isDriver)
        {
            // The lock serialises Log.Init calls; a new logger is built on every call, but it
            // reuses the shared registry writer because reloadSettings is left false.
            lock (InitLock)
                Log.Init(new AudioManagerProLogger(isDriver));

            var assemblyName = assembly.GetName();
            Log.Info($"Logging initialized ({assemblyName.Name} {assemblyName.Version})");
        }
    }
}
