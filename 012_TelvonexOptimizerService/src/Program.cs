/*
 * Entry point of the Windows service: it sets up logging and usage tracking, records a session
 * start, sends unhandled exceptions to the tracker, turns on service recovery and hands control to
 * ServiceBase.Run with MainService.
 */
using System;
using System.ServiceProcess;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util.Service;
using Telvonex.OptimizerService.Service;
using Telvonex.OptimizerService.Util;

namespace Telvonex.OptimizerService
{
    public static class Program
    {
        private static readonly string ServiceName = "PrisaRo";
        
        public static void Main()
        {
            DiagnosticsHelper.EnableLogging();
            DiagnosticsHelper.InitLoggingAndTracking(System.Reflection.Assembly.GetExecutingAssembly(), false);
            TrackerFactory.Instance.TrackEvent("Session Started");
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            EnableServiceRecovery();
            // Run blocks until the service stops.
            ServiceBase.Run(new ServiceBase[] { new MainService() });
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // Tracking failures are swallowed so that this handler never throws while the
                // process is already failing.
                TrackerFactory.Instance.TrackException((Exception)e.ExceptionObject, "Unhandled exception in service");
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Recovery setup is best effort: a failure is reported, and the service still starts.
        /// </summary>
        private static void EnableServiceRecovery()
        {
            try
            {
                var serviceManager = new ServiceManager(ServiceName);
                serviceManager.EnableRecovery();
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackError("Enable Service Recovery Failed", ex);
            }
        }
    }
}
