/*
 * Runs one installer phase named by the first argument. Main turns the phase into a list of steps
 * and runs them either silently through RunActionList or inside TaskWindow. It exits with 0 on
 * success, -1 for a missing or unknown action, and -2 when a step fails or the window does not
 * report OK. The steps stop, restart or check the listed services through ServiceManager.
 */
namespace Telvonex.EventServer.UpgradeTasks
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using System.Windows.Forms;
	using Telvonex.OptimizerCommon.Util.Service;

	internal static class Program
	{
		private static readonly string EventServer = "VMS event server";

		/// <summary>
		/// Builds a new list on every read; both entries share one process name, so the post-stop
		/// wait in StopEventService looks for the same process for either service.
		/// </summary>
		public static List<ServiceInfo> EventServiceList => new List<ServiceInfo>
		{
			new ServiceInfo("MilestoneEventServerService", "VideoOS.Event.Server"),
			new ServiceInfo("SiemensEventServerService", "VideoOS.Event.Server")
		};

		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			if (args.Length == 0)
			{
				Log("No input args");
				Environment.Exit(-1);
			}

			bool silent = false;
			string action = args[0];
			if (args.Length > 1)
			{
				// Only an exact, case-sensitive second argument of /silent skips the window; any
				// other second argument still shows it.
				silent = (args[1] == "/silent");
			}

			List<ActionDefinition> actionList = new List<ActionDefinition>();
			switch (action)
			{
				case "BeforeUpgrade":
				case "BeforeUninstall":
					actionList.Add(
						new ActionDefinition(
							StopEventServices,
							$"Stopping {EventServer}"));
					actionList.Add(new ActionDefinition(WaitOneSec, "Finishing up"));
					break;

				case "AfterInstall":
					actionList.Add(new ActionDefinition(StartEventServices, $"Restarting {EventServer}"));
					break;

				case "AfterUninstall":
					actionList.Add(new ActionDefinition(StartEventServices, $"Restarting {EventServer}"));
					break;

				case "VerifyEnvironment":
					actionList.Add(new ActionDefinition(VerifyEnvironment, "Verify environment"));
					break;
			}

			int returnValue;
			// Only an action the switch does not match leaves the list empty.
			if (actionList.Count == 0)
			{
				Log($"Unsupported action: {action}");
				returnValue = -1;
			}
			else if (silent)
			{
				returnValue = RunActionList(actionList);
			}
			else
			{
				TaskWindow taskWindow = new TaskWindow(actionList);
				Application.Run(taskWindow);
				// TaskWindow starts with Abort and sets OK only after every step finished
				// uncancelled, so cancelling or a step that throws yields -2.
				returnValue = (taskWindow.DialogResult == DialogResult.OK) ? 0 : -2;
			}

			Log($"Upgrade tasks completed (exit code: {returnValue})");
			Environment.Exit(returnValue);
		}

		/// <summary>
		/// Runs steps in order with no cancellation and stops at the first exception, so later
		/// steps such as the one-second wait are skipped.
		/// </summary>
		private static int RunActionList(List<ActionDefinition> actionList)
		{
			foreach (ActionDefinition actionDefinition in actionList)
			{
				try
				{
					actionDefinition.Action(CancellationToken.None);
				}
				catch (Exception ex)
				{
					Log($"Action failed: {actionDefinition.Description}: {ex.Message}");
					return -2;
				}
			}

			return 0;
		}

		private static void StartEventServices(CancellationToken ct)
		{
			Log("Starting VMS event service...");
			EventServiceList.ForEach(e => { StartEventService(e, ct); });
			Log("VMS event service started");
		}

		private static void StopEventServices(CancellationToken ct)
		{
			Log("Stopping VMS event service...");
			EventServiceList.ForEach(e => { StopEventService(e, ct); });
			Log("VMS event service stopped");
		}

		private static void VerifyEnvironment(CancellationToken ct)
		{
			Log("Verifying environment...");
			bool isEventServiceInstalled = EventServiceList.Any(e => new ServiceManager(e.Name).IsInstalled);
			if (!isEventServiceInstalled)
			{
				throw new Exception("VMS event service not installed");
			}

			Log("OK");
		}

		private static void StartEventService(ServiceInfo serviceInfo, CancellationToken ct)
		{
			ServiceManager serviceManager = new ServiceManager(serviceInfo.Name, TimeSpan.FromMinutes(5));
			if (!serviceManager.IsInstalled)
			{
				return;
			}

			if (serviceManager.IsDisabled)
			{
				Log($"{serviceInfo.Name} disabled");
			}
			else if (serviceManager.IsRunning)
			{
				// A running service is stopped and started again rather than left as it is; a
				// disabled one is only logged.
				serviceManager.RestartServiceAsync(ct).Wait();
			}
			else
			{
				serviceManager.StartServiceAsync(ct).Wait();
			}
		}

		private static void StopEventService(ServiceInfo serviceInfo, CancellationToken ct)
		{
			// Taken before the stop, so the five-minute limit below covers the stop and the
			// process wait together: if stopping took four minutes, the process has about one more
			// minute to exit.
			DateTime start = DateTime.Now;

			ServiceManager serviceManager = new ServiceManager(serviceInfo.Name, TimeSpan.FromMinutes(5));
			if (!serviceManager.IsInstalled)
			{
				return;
			}

			if (serviceManager.IsDisabled)
			{
				Log($"{serviceInfo.Name} disabled");
				return;
			}

			serviceManager.StopServiceAsync(ct).Wait();
			// Wait for event server to unregister at plugin
			Process[] eventServerProcess = Process.GetProcessesByName(serviceInfo.ProcessName);
			if (eventServerProcess.Length > 0)
			{
				// Checks once a second; cancellation ends the wait without an error, while passing
				// the limit throws.
				while (!eventServerProcess[0].WaitForExit(1000))
				{
					if (ct.IsCancellationRequested)
					{
						break;
					}

					if (DateTime.Now - start > TimeSpan.FromMinutes(5))
					{
						throw new TimeoutException(
							"Timeout while waiting for event server process to exit");
					}
				}
			}
		}

		private static void WaitOneSec(CancellationToken ct)
		{
			System.Threading.Thread.Sleep(1000);
		}

		private static void Log(string text)
		{
			Trace.WriteLine($"OptimizerEventPluginSetup: {text}");
		}
	}
}
