/*
 * Controls one Windows service by name through a ServiceController. The state properties re-query
 * the service on each read. The start and stop methods issue a command only when the current
 * status calls for it, then poll until the wanted status or the timeout is reached; the timeout is
 * 90 seconds unless one is given. LogOnAs reads the account through WMI, and EnableRecovery runs
 * the sc tool.
 */
namespace Telvonex.OptimizerCommon.Util.Service
{
	using System;
	using System.Diagnostics;
	using System.Linq;
	using System.Management;
	using System.ServiceProcess;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Manages a windows service.
	/// </summary>
	public class ServiceManager : IDisposable
	{
		private readonly string serviceName;
		private readonly ServiceController serviceController;
		private readonly TimeSpan timeout = TimeSpan.FromSeconds(90);

		public ServiceManager(string serviceName, TimeSpan? timeout = null)
		{
			this.serviceName = serviceName;
			this.serviceController = new ServiceController(serviceName);
			if (timeout != null)
			{
				this.timeout = timeout.Value;
			}
		}

		public bool IsInstalled => ServiceController.GetServices().Any(s => s.ServiceName == this.serviceName);

		public bool IsDisabled
		{
			get
			{
				// Checking installation first makes a missing service read as false instead of
				// querying a controller for a service that does not exist.
				if (IsInstalled)
				{
					this.serviceController.Refresh();
					if (this.serviceController.StartType == ServiceStartMode.Disabled)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsManualStart
		{
			get
			{
				if (IsInstalled)
				{
					this.serviceController.Refresh();
					if (this.serviceController.StartType == ServiceStartMode.Manual)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsRunning
		{
			get
			{
				if (IsInstalled)
				{
					this.serviceController.Refresh();
					if (this.serviceController.Status == ServiceControllerStatus.Running)
					{
						return true;
					}
				}

				return false;
			}
		}

		public string LogOnAs
		{
			get
			{
				// Backslashes and single quotes are escaped so the name fits inside the quoted WMI
				// object path.
				string escapedName = (this.serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
				ManagementObject managementObject = new ManagementObject($"Win32_Service.Name='{escapedName}'");
				managementObject.Get();
				return managementObject["StartName"].ToString();
			}
		}

		/// <summary>
		/// Service will restart after 60 seconds on every fault
		/// </summary>
		public void EnableRecovery()
		{
			// restart service after 0 uptime days, 1 min (60 sec), not reset count
			string escapedName = (this.serviceName ?? string.Empty).Replace("\"", "\\\"");
			Process process = new Process();
			process.StartInfo.FileName = "sc";
			process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			process.StartInfo.Arguments = $"failure \"{escapedName}\" reset= 0 actions= restart/60000";
			process.Start();
			process.WaitForExit();

			if (process.ExitCode != 0)
			{
				throw new System.Exception($"Exit code was non-zero: {process.ExitCode}");
			}
		}

		public async Task StartServiceAsync(CancellationToken ct)
		{
			serviceController.Refresh();
			// A stop in progress must finish before Start can be issued; a start already pending
			// or done needs no new command, and any other status, such as Stopped, gets Start.
			if (serviceController.Status == ServiceControllerStatus.StopPending)
			{
				await WaitForServiceStatusAsync(
					ServiceControllerStatus.Stopped, timeout, ct);
				serviceController.Start();
			}
			else if (serviceController.Status != ServiceControllerStatus.StartPending
			         && serviceController.Status != ServiceControllerStatus.Running)
			{
				serviceController.Start();
			}

			await WaitForServiceStatusAsync(ServiceControllerStatus.Running, timeout, ct);
		}

		public async Task StopServiceAsync(CancellationToken ct)
		{
			serviceController.Refresh();
			// Only Running or StartPending get a Stop command, the latter after it reaches
			// Running; a service already stopped or stopping is just awaited.
			if (serviceController.Status == ServiceControllerStatus.Running)
			{
				serviceController.Stop();
			}
			else if (serviceController.Status == ServiceControllerStatus.StartPending)
			{
				await WaitForServiceStatusAsync(ServiceControllerStatus.Running, timeout, ct);
				serviceController.Stop();
			}

			await WaitForServiceStatusAsync(ServiceControllerStatus.Stopped, timeout, ct);
		}

		public async Task RestartServiceAsync(CancellationToken ct)
		{
			// Stop is awaited before start begins, so a running service passes through Stopped
			// before it is started again.
			await StopServiceAsync(ct);
			await StartServiceAsync(ct);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.serviceController.Dispose();
			}
		}

		private Task WaitForServiceStatusAsync(ServiceControllerStatus status, TimeSpan timeout, CancellationToken ct)
		{
			return Task.Run(() =>
			{
				// Each poll first waits 100 ms, so the default 90-second timeout allows about 900
				// status checks.
				DateTime timeoutTime = DateTime.Now + timeout;
				do
				{
					// A cancelled token returns normally without throwing, so callers carry on to
					// their next step.
					if (ct.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(100)))
					{
						return;
					}

					this.serviceController.Refresh();
				} while (this.serviceController.Status != status && DateTime.Now < timeoutTime);

				// Leaving the loop by deadline throws TimeoutException; leaving because the status
				// matched returns.
				if (this.serviceController.Status != status)
				{
					throw new System.TimeoutException();
				}
			});
		}
	}
}
