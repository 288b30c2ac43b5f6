/*
 * Windows service that runs the upgrade loop on its own thread. On start, the thread first waits
 * out any running installer and judges the previous attempt from the installed version and the
 * installer log. It then checks once a minute for a newer staged installer, waits for client
 * applications to close and launches it. Stopping sets abortEvent and cancels cts together, which
 * ends both the timed waits and the blocking process waits; OnStop then joins the thread for up to
 * 30 seconds.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerService.ProcessUtil;

namespace Telvonex.OptimizerService.Service
{
    public class MainService : ServiceBase
    {
        private readonly ManualResetEvent abortEvent = new ManualResetEvent(false);
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private readonly Thread mainThread;
        private readonly IUpgradeService upgradeService = new UpgradeService();
        private System.ComponentModel.IContainer components;

        private readonly TimeSpan checkFrequency = TimeSpan.FromMinutes(1);

        public MainService()
        {
            InitializeComponent();
            mainThread = new Thread(Main);
        }

        /// <summary>
        /// Console entry for running outside the service host: starts the thread, waits for a key,
        /// then stops.
        /// </summary>
        public void OnDebug()
        {
            OnStart(null);
            // ReSharper disable once LocalizableElement
            Console.WriteLine("Press any key to stop the services and end the process...");
            Console.ReadKey();
            // ReSharper disable once LocalizableElement
            Console.WriteLine("Stopping service");
            OnStop();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Log.Info("Upgrade service started");
                Log.Debug($"Current MineNo version: {Settings.CurrentVersion}");
                mainThread.Start();
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex, "OnStart error");
            }
        }

        protected override void OnStop()
        {
            try
            {
                Log.Info("Upgrade service stopping");
                if (mainThread.IsAlive)
                {
                    this.abortEvent.Set();
                    cts.Cancel();
                    // A thread still running after 30 seconds is reported but not aborted.
                    if (!mainThread.Join(TimeSpan.FromSeconds(30)))
                    {
                        TrackerFactory.Instance.TrackError("Upgrade Thread Stop Timeout");
                    }
                }
                Log.Info("Upgrade service stopped");
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex, "OnStop error");
            }
        }
        protected override void Dispose(bool disposing)
        {
            try
            {
                Log.Debug("Disposing service");
                if (disposing)
                {
                    if (components != null)
                    {
                        // OnStop runs before the synchronisation objects are disposed, since the
                        // thread waits on both of them.
                        OnStop();
                        components.Dispose();
                        abortEvent.Dispose();
	                    cts.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                TrackerFactory.Instance.TrackException(ex);
            }
            base.Dispose(disposing);
        }

		private void Main()
		{
			bool trackedException = false;

			Log.Debug("Upgrade thread started");

			// Clears any earlier stop signal before this run.
			abortEvent.Reset();
			try
			{
				Log.Debug("Checking for running installer...");
				upgradeService.WaitForInstaller(cts.Token);
				Log.Debug("Installer not running");
				if (upgradeService.IsInstallerAvailable)
				{
					// Equal versions mean the staged installer is already installed, so the
					// upgrade counts as successful and the file is removed.
					if (upgradeService.IsUpToDate)
					{
						Log.Debug("MineNo up to date");
						upgradeService.DeleteSetupFile();
						Log.Debug("Old installer file deleted");
						TrackerFactory.Instance.TrackEvent("Automated Upgrade Success", "TargetVersion", Settings.CurrentVersion.ToString());
					}
					else
					{
						var error = GetInstallerError(out string errorInfo);
						if (error == InstallerErrorType.Unexpected)
						{
							TrackerFactory.Instance.TrackError("Unexpected Installation Error", null, errorInfo);
							Log.Debug("Wait 15 minutes before retry...");
							// An unexpected failure delays the loop by 15 minutes, and a stop
							// during that wait ends the thread.
							if (abortEvent.WaitOne(TimeSpan.FromMinutes(15)))
							{
								return;
							}
						}
						else if (error != InstallerErrorType.None)
						{
							Log.Error("Installation error report: " + errorInfo);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (ex is AggregateException aex)
				{
					// WaitAll wraps cancellation in an AggregateException, so the inner exception
					// is checked and a stop is not logged as an error.
					ex = aex.InnerException ?? ex;
				}

				if (!(ex is TaskCanceledException))
				{
					Log.Error("An error occurred during service startup", ex);
				}
			}

			// Look for upgrades
			Log.Debug("Waiting for new version...");
			// One check runs right away; afterwards the loop waits up to checkFrequency on
			// abortEvent and ends as soon as a stop is signalled.
			do
			{
				try
				{
					if (upgradeService.IsUpgradeAvailable)
					{
						Log.Debug("Found new version, wait for clients to close...");
						// This loops because only clients running at each call are awaited and new
						// ones may start meanwhile; the following check re-reads both conditions
						// before installing.
						while (upgradeService.NumberOfRunningClients > 0)
						{
							upgradeService.WaitForProcesses(cts.Token);
						}
						if (upgradeService.NumberOfRunningClients == 0 && upgradeService.IsUpgradeAvailable)
						{
							Log.Debug("Ready to start upgrade");
							upgradeService.Install();
							TrackerFactory.Instance.TrackEvent("Automated Upgrade Started", "TargetVersion", upgradeService.SetupVersion.ToString());
							// Cancellation here comes from OnStop, which the log messages treat as
							// the service restart. A wait that ends without cancellation means the
							// installer exited while this service was still running, and that case
							// is thrown as an error.
							while (upgradeService.IsInstallerRunning)
							{
								Log.Debug("Standing by for service restart...");
								upgradeService.WaitForInstaller(cts.Token);
								if (cts.Token.IsCancellationRequested)
								{
									Log.Debug("Received signal for service restart.");
								}
								else
								{
									throw new Exception("Installer did not start or exited unexpectedly");
								}
							}
						}
					}
				}
				catch (TaskCanceledException)
				{
					break;
				}
				catch (Exception ex)
				{
					// Only the first error of each thread run goes to the tracker, and later ones
					// are only logged. No error is reported once a stop has been signalled.
					if (!trackedException && !abortEvent.WaitOne(0))
					{
						trackedException = true;
						TrackerFactory.Instance.TrackError("Upgrade Service Error", ex);
					}
					else if (!abortEvent.WaitOne(0))
					{
						Log.Error("Upgrade service error", ex);
					}
				}
			} while (!abortEvent.WaitOne(checkFrequency));
		}

		/// <summary>
		/// Maps the log category to a message: Unexpected gets the log excerpt, FileInUse gets a
		/// fixed text and None gets an empty string.
		/// </summary>
		private InstallerErrorType GetInstallerError(out string errorInfo)
		{
			var result = upgradeService.GetInstallerError(out InstallerErrorType type);
			switch (type)
			{
				case InstallerErrorType.Unexpected:
					errorInfo = "Installer exited unexpectedly: " + result;
					break;
				case InstallerErrorType.FileInUse:
					errorInfo = "Installation could not complete because of file in use.";
					break;
				default:
					errorInfo = string.Empty;
					break;
			}

			return type;
		}

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			ServiceName = "MainService";
		}

	}
}
