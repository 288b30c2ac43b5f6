/*
 * Command-line helper that performs one named step of an upgrade or uninstall: starting or
 * stopping a Windows service or a set of recording services, closing blocking client processes, or
 * staging a service upgrade by migrating its data and generating certificates. Main turns the
 * first argument into a single ActionDefinition in the shared ActionList. It runs that action
 * directly when /silent is given, or otherwise inside a TaskWindow that shows progress. The exit
 * code is 0 for success, -1 for a missing or unknown action, and -2 for a failed or cancelled
 * step. All progress, including lines relayed from the windows, goes to Trace through Log.
 */
using MineNo.UpgradeTasks.Processes;
using MineNo.UpgradeTasks.SecureEntry;
using MineNo.UpgradeTasks.Util;
using Telvonex.OptimizerCommon.Util.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MineNo.UpgradeTasks
{
    internal static class Program
    {
        private static readonly string recServer = "VMS recording server";
        private const string SecureEntryServiceName = "TELVONEX Optimizer Secure Entry Service";
        private const string SecureEntryProcessName = "SecureEntry";
        private const string DriverFrameworkProcess = "videoos.io.drivers.driverframeworkprocess";
        private const string argumentNameWorkingDirectory = "wd";
        private const string argumentNameDataDirectory = "dd";
        private static readonly List<string> clientProcessNames = new List<string> { "client", "videoOS.administration", "webbrowser" };
        private static readonly List<string> recServiceNameList = new List<string> { "Milestone XProtect Recording Server", "Siemens Siveillance VMS Recording Server" };
        private static readonly List<string> autoKillProcessNames = new List<string> { "Telvonex.MipSdkExtensions" };
        /// <summary>
        /// Static so that the unhandled-exception handler can read the IgnoreErrors flags of
        /// whatever Main queued.
        /// </summary>
        private static readonly List<ActionDefinition> ActionList = new List<ActionDefinition>();

        [STAThread]
        static void Main(string[] args)
        {
            Log("Args: " + string.Join(" ", args));

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Registered before any action runs, so a crash at any later point still ends the
            // process with exit code 0 or -2.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            var arguments = new CliArguments(args);

            // The action name must be the first argument; flags and name=value pairs may follow in
            // any order.
            if (!arguments.TryGetAt(0, out string action))
            {
                Log("Missing action");
                Environment.Exit(-1);
                return;
            }

            var isSilentInstall = arguments.HasArgument("/silent");
            var forceCloseApplications = arguments.HasArgument("/forcecloseapplications");

            switch (action)
            {
                case "StageSecureEntryUpgrade":
                    var prepareSecureEntryArguments = new PrepareSecureEntryArguments(
                        arguments.GetNamedValueOrDefault(argumentNameWorkingDirectory),
                        arguments.GetNamedValueOrDefault(argumentNameDataDirectory)
                    );
                    ActionList.Add(new ActionDefinition(PrepareSecureEntryUpgrade, prepareSecureEntryArguments, "Staging upgrade of TELVONEX Secure Entry"));
                    break;
                case "BeforeUpgrade":
                case "BeforeUninstall":
                    // Without either flag, the user is asked through a dialog, and the step is
                    // marked as needing input and as ignorable. Otherwise the silent handler runs,
                    // with the force flag boxed as its context. This includes the windowed case
                    // where only /forcecloseapplications was given.
                    if (!forceCloseApplications && !isSilentInstall)
                    {
                        ActionList.Add(new ActionDefinition(CheckForRunningProcesses, "Checking for running processes", true, ignoreErrors: true));
                    }
                    else
                    {
                        ActionList.Add(new ActionDefinition(HandleRunningProcessesSilently, forceCloseApplications, "Handling running processes"));
                    }
                    break;
                case "StartSecureEntry":
                    ActionList.Add(new ActionDefinition(StartSecureEntryService, "Starting TELVONEX Secure Entry service"));
                    break;
                case "StopSecureEntry":
                    ActionList.Add(new ActionDefinition(StopSecureEntryService, "Stopping TELVONEX Secure Entry service"));
                    break;
                case "StartRecordingServer":
                    ActionList.Add(new ActionDefinition(StartRecordingServices, "Restarting " + recServer));
                    break;
                case "StopRecordingServer":
                    ActionList.Add(new ActionDefinition(StopRecordingServices, "Stopping " + recServer));
                    break;
            }

            int exitCode;

            // Only the switch fills ActionList, so an empty list means the action name matched no
            // case.
            if (ActionList.Count == 0)
            {
                Log($"Unsupported action: {action}");
                exitCode = -1;
            }
            else if (isSilentInstall)
            {
                exitCode = RunActionList(ActionList);
            }
            else
            {
                // In windowed mode the window runs the actions itself, and its DialogResult
                // becomes OK only when every action finished without cancellation.
                var taskWindow = new TaskWindow(ActionList);
                taskWindow.OnNewLogEntry += (s, e) => Log(e.Text);

                Application.Run(taskWindow);

                exitCode = taskWindow.DialogResult == DialogResult.OK 
                    ? 0 
                    : -2;
            }

            Log($"Upgrade tasks completed (exit code: {exitCode})");
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Runs the actions in order on the calling thread, with no way to cancel. Steps needing
        /// user input are skipped and count as success. A failing step whose errors are ignored is
        /// logged and the next step runs; any other failure stops the list and returns -2.
        /// </summary>
        private static int RunActionList(List<ActionDefinition> actionList)
        {
            foreach (var actionDefinition in actionList)
            {
                try
                {
                    if (actionDefinition.RequiresUserInput)
                    {
                        Log("Skipped action: '" + actionDefinition.Description + "' (actions that requires user input are not supported in silent installation mode)");
                    }
                    else
                    {
                        Log("Running action: '" + actionDefinition.Description + "'");
                        actionDefinition.Run(CancellationToken.None);
                    }
                }
                catch (Exception ex)
                {
                    if (actionDefinition.IgnoreErrors)
                    {
                        Log("Action failed (ignored): " + actionDefinition.Description + ": " + ex.Message);
                    }
                    else
                    {
                        Log("Action failed: " + actionDefinition.Description + ": " + ex.Message);
                        return -2;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Shows a modal window about running client processes, and any result other than OK throws
        /// OperationCanceledException. TaskWindow does not treat that exception as ignorable, so
        /// declining aborts the run with -2 even though this step ignores errors. After OK, the
        /// helper processes are killed.
        /// </summary>
        private static void CheckForRunningProcesses(CancellationToken ct)
        {
            var processWindow = new ProcessWindow(clientProcessNames);
            processWindow.OnNewLogEntry += (s, e) => Log(e.Text);
            if (DialogResult.OK != processWindow.ShowDialog())
            {
                throw new OperationCanceledException();
            }

            AutoKillProcesses();
        }

        /// <summary>
        /// The context is the /forcecloseapplications flag. Without that flag, any running client
        /// process fails the step at once.
        /// </summary>
        private static void HandleRunningProcessesSilently(CancellationToken ct, object context)
        {
            var forceCloseApplications = (bool)context;

            var runningProcesses = clientProcessNames.SelectMany(n => Process.GetProcessesByName(n)).ToList();
            Log($"Found {runningProcesses.Count} running client processes");
            if (runningProcesses.Any() && !forceCloseApplications)
            {
                throw new Exception("Running client processes are blocking installation");
            }

            // One stopwatch spans both phases: close requests for the first 15 seconds, then
            // forced kills until 30 seconds from the start. Each round acts on every remaining
            // process, sleeps one second and drops those that have exited. For example, a process
            // that ignores close requests throughout the first phase is killed in the second.
            var timerStarted = Stopwatch.StartNew();

            while (runningProcesses.Count > 0 && timerStarted.Elapsed < TimeSpan.FromSeconds(15))
            {
                // Processes without a main window are killed even in this phase, because
                // CloseProcess falls back to Kill for them.
                runningProcesses.ForEach(p => CloseProcess(p));
                Thread.Sleep(1000);
                runningProcesses.RemoveAll(p => p.HasExited);
            }

            while (runningProcesses.Count > 0 && timerStarted.Elapsed < TimeSpan.FromSeconds(30))
            {
                runningProcesses.ForEach(p => CloseProcess(p, forceKill: true));
                Thread.Sleep(1000);
                runningProcesses.RemoveAll(p => p.HasExited);
            }

            // Any process still alive after 30 seconds fails the step with a TimeoutException.
            if (runningProcesses.Count > 0)
            {
                throw new TimeoutException();
            }

            AutoKillProcesses();
        }

        /// <summary>
        /// Force-kills every process matching the helper names, in one-second rounds for up to five
        /// seconds. It returns at once if none are running and throws TimeoutException if any
        /// survive.
        /// </summary>
        private static void AutoKillProcesses()
        {
            var timerStarted = Stopwatch.StartNew();

            var autoKillProcesses = autoKillProcessNames.SelectMany(n => Process.GetProcessesByName(n)).ToList();
            while (autoKillProcesses.Count > 0 && timerStarted.Elapsed < TimeSpan.FromSeconds(5))
            {
                autoKillProcesses.ForEach(p => CloseProcess(p, forceKill: true));
                Thread.Sleep(1000);
                autoKillProcesses.RemoveAll(p => p.HasExited);
            }

            if (autoKillProcesses.Count > 0)
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Sends a close request to a process that has a main window, unless forceKill is set. It
        /// kills the process if there is no window, if the close message cannot be sent, or if
        /// forceKill is set. Errors are only logged, so callers judge success by HasExited alone.
        /// </summary>
        private static void CloseProcess(Process process, bool forceKill = false)
        {
            try
            {
                if (process.MainWindowHandle != IntPtr.Zero && !forceKill)
                {
                    Log($"Closing main window of {process.ProcessName} ({process.Id})");
                    if (process.CloseMainWindow())
                    {
                        return;
                    }
                    else
                    {
                        Log($"Failed to close main window of {process.ProcessName} ({process.Id})");
                    }
                }

                Log($"Killing {process.ProcessName} ({process.Id})");
                process.Kill();
            }
            catch(Exception ex)
            {
                Log($"Error killing {process.ProcessName} ({process.Id}): {ex.Message}");
            }
        }

        /// <summary>
        /// The context is a PrepareSecureEntryArguments. Both the working directory and the
        /// executable in it must exist before the service is touched.
        /// </summary>
        private static void PrepareSecureEntryUpgrade(CancellationToken ct, object context)
        {
            PrepareSecureEntryArguments args = (PrepareSecureEntryArguments)context;

            if (!Directory.Exists(args.WorkingDirectory))
            {
                throw new InvalidOperationException("Working directory: '" + args.WorkingDirectory + "' doesn't exist");
            }

            if (!File.Exists(args.WorkingDirExecutable))
            {
                throw new InvalidOperationException($"{args.WorkingDirExecutable} not found");
            }

            // The service state is captured before any change, so that a failure can restart a
            // service that was running.
            var service = new ServiceManager(SecureEntryServiceName);
            var wasInstalled = service.IsInstalled;
            var wasRunning = service.IsRunning;

            try
            {
                // An installed service is stopped first. If the old database file exists, each
                // migration sub-path is copied from the data directory into the working data
                // directory, and then the executable migrates the data. Without the database, only
                // a warning is logged.
                if (wasInstalled)
                {
                    StopSecureEntryService(ct);

                    if (File.Exists(args.OldDatabaseFile))
                    {
                        var fileCount = 0;
                        foreach (var subPath in args.MigrationDataPaths)
                        {
                            fileCount += CopyService.Copy(args.DataDirectory, args.WorkingDataDirectory, subPath, copySubDirectories: true, skipDriverDir: true);
                        }

                        Log($"{fileCount} files copied from data dir");

                        Log("--- Migrate database ---");
                        ExecuteCommand(args.WorkingDirExecutable, "-migrate " + args.CommonExecutableArgs, ct);
                    }
                    else
                    {
                        Log("WARNING: No database found for Secure Entry even if service is installed");
                    }
                }

                // Certificate generation runs in every case, including when the service was not
                // installed. On success the service stays stopped, because this method never
                // restarts it.
                Log("--- Generate certificates ---");
                ExecuteCommand(args.WorkingDirExecutable, "-mxp-installer-gen-certs " + args.CommonExecutableArgs, ct);
            }
            catch
            {
                // A failed restart is only logged, so the exception rethrown is the original one.
                if (wasRunning)
                {
                    try
                    {
                        Log("Restoring Secure Entry service running state after failure...");
                        StartSecureEntryService(CancellationToken.None);
                        Log("done");
                    }
                    catch (Exception ex)
                    {
                        Log("ERROR restore Secure Entry running state. " + ex.Message);
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Runs an executable hidden and without the shell, polling once a second so that a
        /// cancelled token throws OperationCanceledException between polls. Any non-zero exit code
        /// throws.
        /// </summary>
        private static void ExecuteCommand(string exe, string args, CancellationToken ct)
        {
            Log("Command > " + exe + " " + args);

            var p = Process.Start(new ProcessStartInfo(exe, args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            });

            while (!p.WaitForExit(1000))
            {
                ct.ThrowIfCancellationRequested();
            }

            if (p.ExitCode != 0)
            {
                throw new Exception($"Operation failed. Exit code: {p.ExitCode}");
            }

            Log($"Operation exited successfully");
            p.Close();
        }

        /// <summary>
        /// Does nothing when the service is not installed, and skips a service that is disabled or
        /// set to manual start. If setting the recovery options fails, for example when access is
        /// denied, the failure is logged and the start still goes ahead.
        /// </summary>
        private static void StartSecureEntryService(CancellationToken ct)
        {
            var service = new ServiceManager(SecureEntryServiceName);
            if (service.IsInstalled)
            {
                if (service.IsDisabled || service.IsManualStart)
                {
                    Log("Skipping service start - service is disabled or set to manual start");
                    return;
                }

                try
                {
                    ConfigureServiceRecovery(SecureEntryServiceName);
                }
                catch (Exception ex)
                {
                    Log(ex.Message);
                }

                try
                {
                    service.StartServiceAsync(ct).Wait();
                }
                catch (AggregateException ae)
                {
                    // Wait wraps task failures in AggregateException, so the inner exception is
                    // rethrown to give callers the service error itself.
                    throw ae.InnerException;
                }
            }
        }

        /// <summary>
        /// Stops the service if it is installed, then waits up to 30 seconds for its process to
        /// exit. A process still running after that fails with TimeoutException.
        /// </summary>
        private static void StopSecureEntryService(CancellationToken ct)
        {
            var service = new ServiceManager(SecureEntryServiceName);
            if (service.IsInstalled)
            {
                try
                {
                    service.StopServiceAsync(ct).Wait();
                    WaitForProcessToExit(SecureEntryProcessName, TimeSpan.FromSeconds(30), ct);
                    Log($"{SecureEntryProcessName} process has closed");
                }
                catch (AggregateException ae)
                {
                    throw ae.InnerException;
                }
            }
        }

        /// <summary>
        /// Each listed service name is tried in turn, and names not installed on this machine are
        /// skipped without a log line.
        /// </summary>
        private static void StartRecordingServices(CancellationToken ct)
        {
            Log("Starting VMS recording service...");
            recServiceNameList.ForEach(name => StartRecordingService(name, ct));
            Log("VMS recording service started");
        }

        /// <summary>
        /// After the services stop, the driver framework process is given up to 30 seconds to exit.
        /// </summary>
        private static void StopRecordingServices(CancellationToken ct)
        {
            Log("Stopping VMS recording service...");
            recServiceNameList.ForEach(name => StopRecordingService(name, ct));
            Log("VMS recording service stopped");

            Log("Waiting for processes exits...");
            WaitForProcessToExit(DriverFrameworkProcess, TimeSpan.FromSeconds(30), ct);
            Log("All processes closed");
        }

        private static void StartRecordingService(string serviceName, CancellationToken ct)
        {
            // Unlike the Secure Entry calls, these calls pass a five-minute TimeSpan to
            // ServiceManager.
            var service = new ServiceManager(serviceName, TimeSpan.FromMinutes(5));
            if (!service.IsInstalled)
            {
                return;
            }

            if (service.IsDisabled)
            {
                Log(serviceName + " disabled");
                return;
            }

            // A running service is restarted rather than left alone, so every enabled service gets
            // a fresh start.
            if (service.IsRunning)
            {
                service.RestartServiceAsync(ct).Wait();
            }
            else
            {
                service.StartServiceAsync(ct).Wait();
            }
        }

        private static void StopRecordingService(string serviceName, CancellationToken ct)
        {
            var service = new ServiceManager(serviceName, TimeSpan.FromMinutes(5));
            if (!service.IsInstalled)
            {
                return;
            }

            if (service.IsDisabled)
            {
                Log(serviceName + " disabled");
                return;
            }

            service.StopServiceAsync(ct).Wait();
        }

        /// <summary>
        /// Runs sc failure on the service. reset= 0 sets the period for resetting the failure count
        /// to zero seconds, and restart/10000 restarts the service 10000 ms after a failure. Exit
        /// code 5 is the Windows access-denied code.
        /// </summary>
        public static void ConfigureServiceRecovery(string serviceName)
        {
            var scProcess = new Process();
            scProcess.StartInfo.FileName = "sc";
            scProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            scProcess.StartInfo.Arguments = $"failure \"{serviceName}\" reset= 0 actions= restart/10000";
            scProcess.Start();
            scProcess.WaitForExit();
            if (scProcess.ExitCode != 0)
            {
                if (scProcess.ExitCode == 5)
                    throw new Exception($"Failed to configure service recovery (access denied)");

                throw new Exception($"Failed to configure service recovery (exit code: {scProcess.ExitCode})");
            }
        }

        /// <summary>
        /// The timeout runs from the first call and is shared by all matching processes; with 30
        /// seconds, a first process that takes 20 leaves the second about 10. Each process is
        /// polled once a second. A cancelled token stops the wait for the current process and moves
        /// on to the next without throwing.
        /// </summary>
        private static void WaitForProcessToExit(string processName, TimeSpan timeout, CancellationToken ct)
        {
            var start = DateTime.Now;
            var processes = Process.GetProcessesByName(processName).Where(p => p != null && !p.HasExited);
            foreach (var p in processes)
            {
                while (!p.WaitForExit(1000))
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    if (DateTime.Now - start > timeout)
                    {
                        throw new TimeoutException("Timeout while waiting for '" + processName + "' to exit");
                    }
                }
            }
        }

        /// <summary>
        /// Every message goes to Trace with a fixed prefix and reaches whatever trace listeners are
        /// configured.
        /// </summary>
        private static void Log(string text)
        {
            Trace.WriteLine("OptimizerUpgradeTasks: " + text);
        }

        /// <summary>
        /// Ends the process with 0 when every queued action ignores errors, which also holds for an
        /// empty list, and with -2 otherwise.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception)e.ExceptionObject;
            Log("An unexpected error occurred: " + ex.Message + "\n" + ex.StackTrace);
            if (ActionList.All(a => a.IgnoreErrors))
            {
                Log("Continuing, all errors are ignored.");
                Environment.Exit(0);
            }
            else
            {
                Environment.Exit(-2);
            }
        }
    }
}
