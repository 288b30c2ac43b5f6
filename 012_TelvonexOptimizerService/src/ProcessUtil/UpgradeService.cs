/*
 * Handles an installer staged in a fixed folder under common application data. Its file version
 * decides whether an upgrade is due, Install checks the file and then launches it elevated and
 * silent with a log path, and GetInstallerError later reads that same log. The process waits take
 * a snapshot of processes by name and block until each one exits or the token is cancelled, in
 * which case the blocking call throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerService.ProcessUtil
{
	public class UpgradeService : IUpgradeService
	{
		private static readonly string OptimizerInstallerFile =
			Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
			@"\Telvonex Communications\MineNo\Upgrade\" +
			Definitions.OptimizerInstallerFile;

        public bool IsUpToDate => Settings.CurrentVersion == SetupVersion;
		public bool IsUpgradeAvailable => SetupVersion.CompareTo(Settings.CurrentVersion) > 0 && IsInstallerAvailable && SetupVersion >= new Version(4, 3, 16, 0);
		public int NumberOfRunningClients
		{
			get
			{
				var clientProc = Process.GetProcessesByName("Client");
				var adminProc = Process.GetProcessesByName("VideoOS.Administration");
				return clientProc.Count() + adminProc.Count();
			}
		}

		public bool IsInstallerRunning => Process.GetProcessesByName("MineNo").Count() > 0;

		public Version SetupVersion
		{
			get
			{
				if (IsInstallerAvailable)
				{
					var fileVersionInfo = FileVersionInfo.GetVersionInfo(OptimizerInstallerFile);
					if (Version.TryParse(fileVersionInfo?.FileVersion, out Version setupVersion))
					{
						return setupVersion;
					}
				}

				return new Version();
			}
		}

		public bool IsInstallerAvailable => File.Exists(OptimizerInstallerFile);

		private DirectoryInfo ComponentsLogDirectory
		{
			get
			{
				var dataDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
				return dataDir.CreateSubdirectory(@"Telvonex Communications\Components\DebugLogs");
			}
		}

		private string InstallerLogFile => ComponentsLogDirectory?.ToString() + @"\PrisaRo_Installer.log";


		public void WaitForInstaller(CancellationToken cancellationToken)
		{
			var tasks = new List<Task>();
			foreach (var p in Process.GetProcessesByName("MineNo"))
			{
				tasks.Add(WaitForProcessAsync(p, cancellationToken));
			}

			// Waits only on the installer processes found at call time and returns at once if
			// there are none; cancellation reaches the caller as an AggregateException thrown by
			// WaitAll.
			Task.WaitAll(tasks.ToArray());
		}

		public void WaitForProcesses(CancellationToken cancellationToken)
		{
			var tasks = new List<Task>();
			foreach (var p in Process.GetProcessesByName("Client"))
			{
				tasks.Add(WaitForProcessAsync(p, cancellationToken));
			}

			foreach (var p in Process.GetProcessesByName("VideoOS.Administration"))
			{
				tasks.Add(WaitForProcessAsync(p, cancellationToken));
			}

			Task.WaitAll(tasks.ToArray());
		}

		public void Install()
		{
            if (!ComponentsLogDirectory.Exists)
            {
                ComponentsLogDirectory.Create();
            }

			// Verify file
			IFileValidationService validation = new TelvonexFileValidationService();
			if (!validation.IsValid(OptimizerInstallerFile, out string certSubject))
			{
				throw new Exception("Installer signature not valid");
			}

			if (!validation.IsOptimizerSetup(OptimizerInstallerFile, out certSubject))
			{
				throw new Exception("Non-supported installer found");
			}

			using (Process installProc = new Process())
			{
				// The runas verb requests elevation. The switches make the installer silent, keep
				// it from closing applications or restarting, and write its log to the path that
				// GetInstallerError reads.
				installProc.StartInfo.Verb = "runas";
				installProc.StartInfo.FileName = OptimizerInstallerFile;
				installProc.StartInfo.CreateNoWindow = true;
				installProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				installProc.StartInfo.Arguments = "/VERYSILENT " +
					"/SUPPRESSMSGBOXES " +
					"/NORESTART " +
					"/NOCLOSEAPPLICATIONS " +
					"/log=\"" + InstallerLogFile + "\"";
				// Start does not wait for the installer, and disposing the Process object
				// afterwards only releases the handle while the installer keeps running.
				installProc.Start();
			}
		}

		public void DeleteSetupFile() => File.Delete(OptimizerInstallerFile);

		public string GetInstallerError(out InstallerErrorType installerErrorType)
		{
			installerErrorType = InstallerErrorType.None;
			try
			{
				if (File.Exists(InstallerLogFile))
				{
					string logContent = File.ReadAllText(InstallerLogFile);
					int errorPos = logContent.IndexOf("error", StringComparison.InvariantCultureIgnoreCase);

					if (errorPos != -1)
					{
						if (logContent.Contains("The existing file appears to be in use") &&
							logContent.Contains("An error occurred while trying to replace the existing file"))
						{
							installerErrorType = InstallerErrorType.FileInUse;
						}
						else
						{
							installerErrorType = InstallerErrorType.Unexpected;
						}

						var errorRow = logContent.Substring(errorPos, logContent.Length - errorPos);
						var rows = errorRow.Split('\n');
						// The excerpt starts at the first case-insensitive "error" and keeps two
						// lines, trimmed and joined by a space: a tail of "Error: x", "next",
						// "more" on three lines gives "Error: x next".
						return string.Join(" ", rows.Take(2).Select(l => l.Trim()));
					}
				}
			}
			catch (Exception)
			{
				// Don't want any other errors here to affect upgrade attempt
			}

			// Reached when the log is missing, contains no error, or cannot be read; in each of
			// these cases the type stays None.
			return "Unknown error. Check installer logs (" + InstallerLogFile + ").";
		}

		private async Task WaitForProcessAsync(Process process, CancellationToken cancellationToken)
		{
			// Subscribing to Exited before checking HasExited means an exit between the two steps
			// still completes the task. Completion and cancellation go through Task.Run, so the
			// awaiting code does not continue on the event or callback thread. Cancellation makes
			// the await throw TaskCanceledException, and the handler is detached in every case.
			var taskComplete = new TaskCompletionSource<bool>();
			EventHandler exitedHandler = (sender, e) => Task.Run(() => taskComplete.TrySetResult(true));
			process.EnableRaisingEvents = true;
			process.Exited += exitedHandler;

			try
			{
				if (process.HasExited)
				{
					return;
				}

				using (cancellationToken.Register(() => Task.Run(() => taskComplete.TrySetCanceled())))
				{
					await taskComplete.Task;
				}
			}
			finally
			{
				process.Exited -= exitedHandler;
			}
		}
	}
}
