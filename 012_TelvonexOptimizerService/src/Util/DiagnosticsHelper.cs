/*
 * Sets up file logging and usage tracking for the service. InitLoggingAndTracking runs the two
 * steps in separate guards so that a logging failure does not block tracking; logging failures go
 * to Trace and tracking failures go to the log. Tracking picks one of two connection strings by
 * the user's domain name, takes its enabled flag and installation id from Settings, and attaches
 * release type and version as properties.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Microsoft.Win32;

namespace Telvonex.OptimizerService.Util
{
    public class DiagnosticsHelper
    {
		/// <summary>
		/// Two Application Insights connection strings, one of which InitTracking chooses.
		/// </summary>
		private const string ConnectionStringDev = "InstrumentationKey=<dev-instrumentation-key>;IngestionEndpoint=https://northeurope-4.in.applicationinsights.azure.com/;LiveEndpoint=https://northeurope.livediagnostics.monitor.azure.com/;ApplicationId=<dev-application-id>";
		private const string ConnectionStringProd = "InstrumentationKey=<prod-instrumentation-key>;IngestionEndpoint=https://northeurope-3.in.applicationinsights.azure.com/;LiveEndpoint=https://northeurope.livediagnostics.monitor.azure.com/;ApplicationId=<prod-application-id>";

		public static void InitLoggingAndTracking(Assembly assembly, bool throwOnError = true)
        {
            try
            {
                InitLogging(assembly);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Logging initialization failed: " + ex);
            }

            try
            {
                InitTracking(throwOnError);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to initialize tracking", ex);
            }
        }

        public static void EnableLogging()
        {
            try
            {
                var serviceName = "PrisaRo";
                var isInstalled = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Telvonex Communications\" + serviceName) != null;

                // Returns early when the registry key exists, so the log file settings below apply
                // only when the key is absent.
                if (isInstalled)
                    return;

                Log.Init(serviceName, serviceName);

                var settings = new LogSettings(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Telvonex Communications\Components\DebugLogs\PrisaRo.log", true);
                Log.Settings = settings;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Enable Logging failed: " + ex);
            }
        }

        private static void InitLogging(Assembly assembly)
        {
            Log.Init("PrisaRo", "PrisaRo");
            var an = assembly.GetName();
            Log.Info($"Logging initialized ({an.Name} {an.Version})");
		}

		private static void InitTracking(bool throwOnError)
		{
			var trackerConfiguration = Environment.UserDomainName.StartsWith("TELVONEX") || Environment.UserDomainName == "ADPGLOBAL"
				? new TrackerConfiguration(ConnectionStringDev)
				: new TrackerConfiguration(ConnectionStringProd);

			// The usage-data setting decides whether tracking is enabled, and it is applied before
			// Init.
			TrackerFactory.Enabled = Settings.UsageDataCollectionEnabled;

			var id = Settings.InstallationId;
			TrackerFactory.Init(trackerConfiguration, "UPS", id, Assembly.GetExecutingAssembly());
			TrackerFactory.Instance.SetProperty("ReleaseType", Settings.ReleaseType);
			TrackerFactory.Instance.SetProperty("OptimizerVersion", Settings.CurrentVersion?.ToString());

			// When the id is empty or matches the fixed value checked here, the error is tracked
			// first, while tracking may still be enabled, and tracking is then switched off.
			if (string.IsNullOrEmpty(id) || id == "0000000000000000")
			{
                TrackerFactory.Instance.TrackError("Invalid Installation ID", null, "OptimizerInstallationID", Settings.InstallationId);
                TrackerFactory.Enabled = false;
			}
		}
	}
}
