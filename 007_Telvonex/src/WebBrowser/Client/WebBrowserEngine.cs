/*
 * Runs the web browser in a separate WebBrowser.exe process, located next to the executing
 * assembly, and reaches it through IPC. Init starts the process with the channel name, cache path,
 * parent process id and UI culture, then SetupCommunications connects and polls until the child
 * answers, exits, or five seconds of failures pass. CreateNew hands out WebBrowserControl
 * instances that share the single remote manager, and Close asks the process to exit and forgets
 * the manager. All state is static, so one browser process is used at a time.
 */
namespace Telvonex.WebBrowser.Client
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Remoting;
    using System.Threading;

    using Telvonex.LoggerRegistryConfig;
    using Telvonex.WebBrowser.Communication;

    [Localizable(false)]
    public class WebBrowserEngine
    {
        private static Process process;
        /// <summary>
        /// One random channel name for the lifetime of this class, reused by every Init, so
        /// separate application instances use separate channels.
        /// </summary>
        private static readonly string communicationPort = Guid.NewGuid().ToString();
        /// <summary>
        /// Created once and reused when the browser process is restarted.
        /// </summary>
        private static WebBrowserManagerIpcCommunicator ipcCommunicator;
        /// <summary>
        /// Null before Init and after Close; CreateNew throws while it is null.
        /// </summary>
        private static IWebBrowserManager webBrowserManager;

        public static void Init(string cachePath)
        {
            try
            {
                // A manager that answers with a status means the process is already running and
                // Init returns; a RemotingException means it is gone, so Close clears it and a new
                // process is started.
                var currentStatus = webBrowserManager?.Status;

                if (currentStatus != null)
                {
                    return;
                }
            }
            catch (RemotingException)
            {
                Close();
            }

            // For example <port> "cache" 1234 en-US; the cache path is quoted so a path with
            // spaces stays one argument.
            var args = $"{communicationPort} \"{cachePath}\"" +
                       $" {Process.GetCurrentProcess().Id}" +
                       $" {Thread.CurrentThread.CurrentUICulture}";

            var currentAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Log.Debug("Starting web browser process. " + currentAssemblyPath + " " + args);
            process = Process.Start(Path.Combine(currentAssemblyPath, "WebBrowser.exe"), args);
            process.WaitForInputIdle();

            SetupCommunications(process);

            // A process that exited during setup is reported as an error, with a dedicated
            // exception for the relaunch exit code.
            if (process.HasExited)
            {
                // Unix keeps only the low byte of an exit code: -3 comes back as 253.
                if ((sbyte)process.ExitCode == WebBrowserExitCode.RelaunchError)
                {
                    throw new CefRelaunchException("Web browser is only supported in a single client");
                }

                throw new Exception($"Error starting web browser. Error code: {process.ExitCode}");
            }
        }

        public static void Close()
        {
            try
            {
                webBrowserManager?.Exit();
            }
            catch (RemotingException)
            {
                // Ignore remoting exceptions
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("WebBrowserEngine Close Error", e);
            }
            finally
            {
                // Cleared even when Exit fails, so the next Init starts a fresh process.
                webBrowserManager = null;
            }
        }

        public static WebBrowserControl CreateNew()
        {
            if (webBrowserManager == null)
            {
                throw new Exception("Not initialized");
            }

            return new WebBrowserControl(webBrowserManager);
        }

        private static void SetupCommunications(Process process)
        {
            // Lazily created on the first Init with the static channel name.
            if (ipcCommunicator == null)
            {
                ipcCommunicator = new WebBrowserManagerIpcCommunicator(communicationPort);
            }

            // Setup IPC communications
            webBrowserManager = ipcCommunicator.SetupClient();

            // Failures are retried every 100 ms until five seconds have passed since this point,
            // then the last exception is rethrown.
            var retryStartTime = DateTime.Now;

            // Wait for process to finish initialization
            while (!process.HasExited)
            {
                Thread.Sleep(100);

                try
                {
                    // ReSharper disable once UnusedVariable
                    var status = webBrowserManager.Status;
                }
                catch (Exception)
                {
                    Log.Debug("Failed to setup process communications. Retrying...");

                    if (DateTime.Now - retryStartTime > TimeSpan.FromSeconds(5))
                    {
                        throw;
                    }

                    continue;
                }

                break;
            }
        }
    }
}
