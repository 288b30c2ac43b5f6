/*
 * Keeps Secure Entry schedules in step with the VMS time profiles. On construction it starts the
 * Secure Entry client and imports every convertible time profile, then imports again whenever a
 * system configuration change touches a time profile. Each import reads all time profiles, keeps
 * the ones TimeProfileConverter accepts, turns each into an iCal schedule, drops empty results and
 * sends the list in one call. If the first sync hits a SecureEntryWsException or a logon timeout,
 * or a change arrives while disconnected, isTimeProfilesDirty is set, and the next message from
 * the client starts a new import.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;

using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Messaging;

namespace Telvonex.EventServer.SecureEntry.Util
{
	/// <summary>
	/// Synchronizes the VMS time profiles to Secure Entry as schedules.
	/// </summary>
	internal class TimeProfileSynchronizationService : IDisposable
	{
		/// <summary>
		/// indications receivers
		/// </summary>
		private object sysConfigChangedDetailsIndicationReceiver;

		/// <summary>
		/// if distributed gateway log on failed, set dirty flag.
		/// </summary>
		private bool isTimeProfilesDirty;

		/// <summary>
		/// Makes Dispose run its release steps only once, so the receiver is unregistered at most
		/// once.
		/// </summary>
		private bool disposedValue;

		/// <inheritdoc />
		public TimeProfileSynchronizationService()
		{
			SecureEntryWsClient.Instance.MessageReceived += WsClientInstance_MessageReceived;

			this.sysConfigChangedDetailsIndicationReceiver = EnvironmentManager.Instance.RegisterReceiver(SystemConfigurationChangedDetailsIndication, new MessageIdFilter(MessageId.System.SystemConfigurationChangedDetailsIndication));

			// The constructor does not wait for this task, so it returns before the first sync
			// ends; the task is handed to Tracker.Instance under this name.
			_ = SynchronizeVmsDataAsync().Track(Tracker.Instance, "Synchronize VMS data");
		}

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					// Release managed resources.
					EnvironmentManager.Instance.UnRegisterReceiver(this.sysConfigChangedDetailsIndicationReceiver);
					this.sysConfigChangedDetailsIndicationReceiver = null;
				}

				disposedValue = true;
			}
		}

		private async Task SynchronizeVmsDataAsync()
		{
			try
			{
				await SecureEntryWsClient.Instance.StartAsync();
				await ImportVmsDataAsync();
			}
			catch (SecureEntryWsException exception)
			{
				isTimeProfilesDirty = true;
				Log.Error("Time profiles couldn't be synchronized to Secure Entry. " + exception.Message);
			}
			catch (TimeoutException)
			{
				isTimeProfilesDirty = true;
				// Rethrown after the flag is set, so the tracked task ends faulted instead of only
				// logging.
				throw;
			}
		}

		private async Task ImportVmsDataAsync()
		{
			//Import data
			//Map TimeProfiles to Schedule
			if (SecureEntryWsClient.Instance.IsConnected)
			{
				// This throws TimeoutException after about 60 seconds, and SynchronizeVmsDataAsync
				// marks the profiles dirty and passes it on.
				await WaitForEnvironmentLoggedOnAsync(TimeSpan.FromSeconds(60));

				IConfigApiUtilityService utilityService = new ConfigApiUtilityService();
				// Every profile is counted here, including ones that cannot be converted. For
				// example, 10 profiles of which 7 yield a calendar give SyncedTimeProfiles 7 and
				// TotalTimeProfiles 10.
				var timeProfiles = utilityService.GetAllTimeProfiles();
				// ToICal returns an empty string when a recurring appointment cannot be converted,
				// and the last Where drops those schedules.
				var schedules = timeProfiles
					.Select(c => new TimeProfile(EnvironmentManager.Instance.MasterSite.ServerId, c.Path))
					.Where(t => TimeProfileConverter.CanConvert(t))
					.Select(t => new Schedule(t.Id, TimeProfileConverter.ToICal(t)))
					.Where(s => !string.IsNullOrEmpty(s.Calendar))
					.ToList();

				await new SecureEntryCollectionService().ImportSchedulesAsync(schedules);
				Tracker.Instance.TrackEvent("Time Profiles Synchronized", properties: null, metrics: new Dictionary<string, double>
				{
					{ "SyncedTimeProfiles", schedules.Count},
					{ "TotalTimeProfiles", timeProfiles.Count}
				});
			}
		}

		private async Task WaitForEnvironmentLoggedOnAsync(TimeSpan timeout)
		{
			var stopWatch = Stopwatch.StartNew();
			// The do-while checks logon at least once even with a zero timeout. With 60 seconds
			// and 1-second delays, that is about 60 checks before the TimeoutException.
			do
			{
				if (EnvironmentManager.Instance.ApplicationLoggedOn)
				{
					return;
				}
				Log.Debug("Waiting for VMS environment to be logged on...");
				await Task.Delay(TimeSpan.FromSeconds(1));
			}
			while (stopWatch.Elapsed < timeout);

			throw new TimeoutException("Timeout while waiting for VMS environment to be logged on");
		}

		#region EventHandlers
		private object SystemConfigurationChangedDetailsIndication(Message message, FQID destination, FQID sender)
		{
			if (message.Data is SystemConfigurationChangedDetailsIndicationData sysConfigChangedDetailsIndication)
			{
				// Import schedules when any time profile has changed.
				if (sysConfigChangedDetailsIndication.DetailsList.Any(detail => detail?.FQID?.Kind == Kind.TimeProfile))
				{
					if (SecureEntryWsClient.Instance.IsConnected)
					{
						_ = ImportVmsDataAsync().Track(Tracker.Instance, "Import VMS data");
					}
					else
					{
						// Deferred until WsClientInstance_MessageReceived sees the flag.
						isTimeProfilesDirty = true;
					}

				}
			}

			return null;
		}

		private void WsClientInstance_MessageReceived(object sender, MessageReceivedEventArgs e)
		{
			if (isTimeProfilesDirty)
			{
				// The flag is cleared as soon as the import starts, without waiting for its
				// result.
				_ = ImportVmsDataAsync().Track(Tracker.Instance, "Import VMS data");
				isTimeProfilesDirty = false;
			}
		}
		#endregion
	}
}
