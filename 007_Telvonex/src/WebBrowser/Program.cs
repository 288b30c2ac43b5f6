/*
 * Entry point of a separate browser process that is started with a communication port, a cache
 * path, the parent's process id and an optional UI culture. It sets up logging, tracking and crash
 * handlers, initialises Chromium, creates one WebBrowserManager and serves it over IPC on that
 * port. It then runs a message loop with no main form. The loop ends when the manager's Exit calls
 * Application.Exit, for example when the parent exits or an exception goes unhandled. Chromium is
 * closed when the loop ends or setup fails, and the exit code tells the parent why the process
 * stopped.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.WebBrowser.Chromium;
using Telvonex.WebBrowser.Communication;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace Telvonex.WebBrowser
{
    internal static class Program
    {
        /// <summary>
        /// Shared with the event handlers, which call Exit on it.
        /// </summary>
        private static WebBrowserManager webBrowserManager;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [Localizable(false)]
        private static void Main(string[] args)
        {
            Log.Init("TelvonexXProtectPlugins", "TELVONEX XProtect Plugins");
            Log.Info("Started new WebBrowser process");

            try
            {
                // A tracking failure is logged and startup continues. Tracker.Instance then keeps
                // its default.
                Tracker.Init("WEB", false);
            }
            catch (Exception e)
            {
                Log.Error("Failed to init application tracking for WebBrowserManager", e);
            }

            // UI-thread exceptions go to Application_ThreadException instead of the default
            // dialog. Both handlers end the process through Exit.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                Log.Debug("Args: " + string.Join(" ", args));

                // Fewer than three arguments exits with ArgumentError, and so does a bad or missing
                // parent id: int.Parse throws FormatException, GetProcessById ArgumentException.
                if (args.Length < 3)
                {
                    throw new ArgumentException("Missing arguments");
                }

                var webBrowserCommunicationPort = args[0];
                var cachePath = args[1];

                // Watching the parent lets this process exit when the host does. Exited is raised
                // only because EnableRaisingEvents is set.
                var parentProcess = Process.GetProcessById(int.Parse(args[2]));
                parentProcess.EnableRaisingEvents = true;
                parentProcess.Exited += ParentProcess_Exited;

                // The fourth argument, when present, sets the default UI culture for all threads,
                // for example "de-DE".
                if (args.Length > 3)
                {
                    SetUICulture(args[3]);
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                Log.Info("Init WebBrowserManager. Cache path: " + cachePath + ", " +
                    string.Format("UI culture: {0}", CultureInfo.DefaultThreadCurrentUICulture));

                // Chromium is set up before any browser window can be requested.
                ChromeBrowser.Init(cachePath, null);

                // Mono's message loop without a main form installs no WinForms context, so it is
                // installed here on the UI thread and handed to the manager before IPC starts.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                webBrowserManager = new WebBrowserManager();
                webBrowserManager.SynchronizationContext = SynchronizationContext.Current;
                // The IPC server starts last, once the manager can marshal calls to this thread. A
                // failure there is swallowed inside SetupCommunication, and the loop still runs.
                SetupCommunication(webBrowserCommunicationPort);

                Application.Idle += Application_Idle;
                // Blocks until Application.Exit is called.
                Application.Run();
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Tracker.Instance.TrackError("Missing Arguments Error", e, string.Join(" ", args));
                Environment.ExitCode = WebBrowserExitCode.ArgumentError;
            }
            catch (CefRelaunchException e)
            {
                Log.Error(e.Message);
                Environment.ExitCode = WebBrowserExitCode.RelaunchError;
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Main Method Exception", e);
                Environment.ExitCode = WebBrowserExitCode.Error;
            }
            finally
            {
                ChromeBrowser.Close();
            }
        }

        private static void SetUICulture(string languageCode)
        {
            try
            {
                // An unknown code makes CultureInfo throw. The error is tracked and the culture
                // stays unchanged.
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(languageCode);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Setting Culture Error", ex);
            }
        }

        private static void SetupCommunication(string communicationPort)
        {
            try
            {
                var webBrowserManagerIpcCommunicator = new WebBrowserManagerIpcCommunicator(communicationPort);
                // Publishes the manager so the parent's WebBrowserControl instances can call it.
                webBrowserManagerIpcCommunicator.SetupServer(webBrowserManager, true);

                Log.Debug("Communication channel initialized");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Idling is when the UI thread finishes processing window events and wants to wait for a new window event.
        /// This provides an efficient way to get the current thread context of that UI thread.
        /// </summary>
        private static void Application_Idle(object sender, EventArgs e)
        {
            // Captured again on the first idle, when the UI thread's message loop runs.
            webBrowserManager.SynchronizationContext = SynchronizationContext.Current;
            Application.Idle -= Application_Idle;
        }

        /// <summary>
        /// Raised on a thread-pool thread, so Exit marshals itself onto the UI thread.
        /// </summary>
        private static void ParentProcess_Exited(object sender, EventArgs e)
        {
            Log.Error("WebBrowser: Parent process exited unexpectedly. Exiting...");
            webBrowserManager.Exit();
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Tracker.Instance.TrackException(e.Exception, "Unhandled UI thread exception");
            }
            catch (Exception) { }

            // Tracking errors are ignored so that Exit still runs.
            webBrowserManager.Exit();
        }

        [Localizable(false)]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Tracker.Instance.TrackException((Exception) e.ExceptionObject, "Unhandled domain exception");
            }
            catch (Exception) { }

            webBrowserManager.Exit();
        }
    }
}
