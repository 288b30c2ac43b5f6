/*
 * Contract for checking a staged installer against the installed version, waiting on client and
 * installer processes, launching the installer and reading back why it failed.
 */
using System;
using System.Threading;

namespace Telvonex.OptimizerService.ProcessUtil
{
	public interface IUpgradeService
	{
		bool IsUpToDate { get; }
		bool IsUpgradeAvailable { get; }
		int NumberOfRunningClients { get; }
		bool IsInstallerAvailable { get; }
		bool IsInstallerRunning { get; }
		Version SetupVersion { get; }

		void Install();
		void DeleteSetupFile();
		void WaitForProcesses(CancellationToken cancellationToken);
		void WaitForInstaller(CancellationToken cancellationToken);
		string GetInstallerError(out InstallerErrorType installerErrorType);
	}
}
