/*
 * Runs the extensions as a child process. Main reads a communication port and the parent's process
 * ID from the arguments, exposes a MipSdkExtensions instance over IPC, signals readiness on
 * standard output and then blocks in a Windows Forms message loop. The loop ends when Exit is
 * called, whether by a client, by the parent process exiting or by an unhandled-exception handler.
 * Main then sets the process exit code.
 */
extern alias SdkLog;
using System;
using System.Threading;
using System.Windows.Forms;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.OptimizerCommon.Util.MipSdkExtension;
using Telvonex.LoggerRegistryConfig;
using SdkLog::VideoOS.Platform.Log;
using System.Diagnostics;
using System.ComponentModel;

namespace Telvonex.MipSdkExtensions
{
    internal static class Program
    {
        private static IMipSdkExtensions mipSdkExtensions;

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        [Localizable(false)]
        private static void Main(string[] args)
        {
            Log.Init("TelvonexXProtectPlugins", "TELVONEX XProtect Plugins");
            Log.Info($"Started new {nameof(Telvonex)}.{nameof(MipSdkExtensions)} process ({Process.GetCurrentProcess().Id})");

            // Tracking failures are only logged; if TrackerHelper.Init throws, Tracker.Instance
            // keeps its default from TrackerFactory.
            try
            {
                Tracker.Init("SDKEXT", throwOnError: false);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to init application tracking for {nameof(Telvonex)}.{nameof(MipSdkExtensions)}", ex);
            }

            // CatchException routes UI-thread exceptions to the ThreadException handler instead of
            // the default handling; the AppDomain handler covers exceptions on other threads.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                // Expected arguments: args[0] is the communication port and args[1] is the parent
                // process ID, for example "portName 4321".
                if (args.Length < 2)
                {
                    throw new ArgumentException("Missing arguments");
                }

                var communicationPort = args[0];

                // Monitor parent process (it's up to the parent process to restart the MIP process when it has exited)
                var parentProcess = Process.GetProcessById(int.Parse(args[1]));
                // EnableRaisingEvents is required for Exited to fire. GetProcessById throws
                // ArgumentException if no such process is running, which lands in the
                // argument-error branch. A non-numeric ID fails in int.Parse with a
                // FormatException and takes the general error branch instead.
                parentProcess.EnableRaisingEvents = true;
                parentProcess.Exited += ParentProcess_Exited;

                // Setup communication and start message pump
                mipSdkExtensions = new MipSdkExtensions();
                SetupCommunication(communicationPort);
                // Written only after SetupCommunication returns, so the launcher does not send
                // parameters before the server exists.
                Console.WriteLine(Constants.CommunicationsStartedMessage); // Inform launching process that parameters are to be transferred
                Application.Run();
                // Reached only once Application.Run returns, that is, after Application.Exit.
                Environment.ExitCode = Constants.ExitCodeSuccess;
            }
            catch (ArgumentException ex)
            {
                Tracker.Instance.TrackError("Missing Arguments Error", ex, message: String.Join(" ", args));
                Environment.ExitCode = Constants.ExitCodeArgumentError;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Main Method Exception", ex);
                Environment.ExitCode = Constants.ExitCodeError;
            }

            Log.Debug($"MIP SDK Extensions process closed ({Process.GetCurrentProcess().Id})");
        }

        private static void SetupCommunication(string communicationPort)
        {
            var communicator = new MipSdkExtensionsIpcCommunicator(communicationPort);
            communicator.SetupServer(mipSdkExtensions);
            Log.Debug("Communication channel initialized");
        }

        private static void ParentProcess_Exited(object sender, EventArgs e)
        {
            Log.Error("MIP SDK Extensions: Parent process exited unexpectedly. Exiting...");

            // Exit ends the message loop and lets Main finish; nulling the field makes a later
            // handler skip the call.
            mipSdkExtensions?.Exit();
            mipSdkExtensions = null;
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Tracker.Instance.TrackException(e.Exception, "Unhandled UI thread exception");
            }
            catch (Exception)
            {
                // Swallow silently. We're already in a bad state so the tracking didn't work. Keep exiting.
            }

            mipSdkExtensions?.Exit();
            mipSdkExtensions = null;
        }

        [Localizable(false)]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Tracker.Instance.TrackException((Exception)e.ExceptionObject, "Unhandled domain exception");
            }
            catch (Exception)
            {
                // Swallow silently. We're already in a bad state so the tracking didn't work. Keep exiting.
            }

            mipSdkExtensions?.Exit();
            mipSdkExtensions = null;
        }
    }
}
