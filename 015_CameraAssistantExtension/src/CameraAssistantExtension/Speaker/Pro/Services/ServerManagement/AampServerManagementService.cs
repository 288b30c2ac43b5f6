/*
 * Registers, reconnects and removes an AAMP server as hardware on a recording server.
 * AddOrUpdateServerAsync either adds new hardware through the AAMP driver or rewrites the
 * credentials and address of existing hardware. It then loops: it writes the public key into the
 * driver settings, disables and re-enables the hardware, and polls the driver's connection
 * endpoint. On a certificate failure, the caller decides whether to accept the presented key, and
 * an accepted key is used for a retry. Success records the hardware and its speaker ids in the
 * audio configuration, and hardware added in the same call is deleted again when the attempt fails
 * or throws.
 */
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Util.Data;
using CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Pro.Services.ServerManagement
{
	internal class AampServerManagementService : IAampServerManagementService
	{
		/// <summary>
		/// Upper bound for polling the connection endpoint while the driver starts; past it, the
		/// poll throws TimeoutException.
		/// </summary>
		private static readonly TimeSpan AampDriverStartWaitDuration = TimeSpan.FromSeconds(30);
		private const string ConnectionEndpoint = "api/v1/connection";

		private readonly IAudioProConfigurationService audioProConfigService;
		private readonly IHardwareConfigurationService hardwareConfigService;
		private readonly IRecordingServerConfigurationService recordingServerConfigService;
		private readonly IConfigApiUtilityService configApiUtilityService = new ConfigApiUtilityService();

		public AampServerManagementService()
		{
			audioProConfigService = new AudioProConfigurationService();
			// Both configuration services are bound to the current site's server id, read once at
			// construction.
			var serverId = EnvironmentManager.Instance.CurrentSite.ServerId;
			recordingServerConfigService = new RecordingServerConfigurationService(serverId);
			hardwareConfigService = new HardwareConfigurationService(serverId);
		}

		public async Task<bool> AddOrUpdateServerAsync(
			ConfigurationItem recordingServer, string username, string password,
			Uri connectionUri, string publicKey, Func<CertificateInfo, Task<bool>> onRemoteCertificateValidationFailedAsync, Guid existingHardwareId = default)
		{
			if (onRemoteCertificateValidationFailedAsync == null)
			{
				throw new ArgumentNullException(nameof(onRemoteCertificateValidationFailedAsync));
			}

			ConfigurationItem hardware = null;
			var hardwareId = default(Guid);
			var newPublicKey = publicKey;
			var success = false;
			try
			{
				// A default id means a new server: the AAMP driver must exist on the recording
				// server, and new hardware is created from it.
				if (existingHardwareId == default)
				{
					var driver = recordingServerConfigService.TryGetHardwareDriverById(recordingServer, ServerManagementDefinitions.AampDriverId,
																					   out var hardwareDriver);
					if (!driver)
					{
						throw new AampServerManagementException("Driver not found.", AampServerManagementErrorType.NoDriver);
					}

					hardware = await AddHardwareToRecordingServerAsync(recordingServer, hardwareDriver, connectionUri, username, password);
					// Setting hardwareId here arms the cleanup in finally, so hardware added by
					// this call is removed if anything later fails.
					hardwareId = Guid.Parse(ConfigApiHelper.GetProperty(hardware, "Id").Value);
				}
				else
				{
					hardwareId = existingHardwareId;
				}
				// Both paths look the hardware up again by its upper-case id string, and not
				// finding it throws.
				if (!recordingServerConfigService.TryGetHardwareById(recordingServer, hardwareId.ToString().ToUpper(), out hardware))
				{
					throw new AampServerManagementException($"Could not find AAMP hardware: {hardwareId}");
				}

				// Only existing hardware has its credentials and address rewritten; new hardware
				// received them when it was added.
				if (existingHardwareId != default)
				{
					hardwareConfigService.SetUserName(hardware, username);
					hardwareConfigService.SetPassword(hardware, password);
					hardwareConfigService.SetAddress(hardware, connectionUri.AbsoluteUri);
				}

				AampConnectionResult result;
				// The loop repeats only while the result asks for a retry, adopting the key it
				// carries; otherwise the result's Succeeded value is returned. Errors leave the
				// loop as exceptions.
				while (true)
				{
					result = await TryConnectWithPublicKeyAsync(hardware, newPublicKey, onRemoteCertificateValidationFailedAsync);
					if (result.ShouldRetry)
					{
						newPublicKey = result.NewPublicKey;
						continue;
					}

					success = result.Succeeded;
					break;
				}
				return success;
			}
			finally
			{
				// Cleanup applies only to hardware created in this call. A success, an existing
				// id, or a failure before the hardware was added leaves the configuration
				// unchanged.
				if (!success && existingHardwareId == default && hardwareId != default)
				{
					recordingServerConfigService.DeleteHardware(hardware);
				}
			}
		}


		public void DeleteServer(Guid hardwareId)
		{
			if (hardwareId == default)
			{
				throw new ArgumentNullException(nameof(hardwareId));
			}

			// Removes the hardware first and then resets the audio configuration through its
			// service.
			var hardware = hardwareConfigService.GetHardwareById(hardwareId.ToString());
			recordingServerConfigService.DeleteHardware(hardware);

			audioProConfigService.ResetAudioProConfiguration();
		}

		private async Task<ConfigurationItem> AddHardwareToRecordingServerAsync(
			ConfigurationItem recordingServer, ConfigurationItem driver, Uri connectionUri, string username, string password)
		{
			var hardware = default(ConfigurationItem);
			// The configuration calls run on a worker thread, so the awaiting caller isn't blocked
			// while the hardware is added and enabled.
			await Task.Run(() =>
			{
				hardware = recordingServerConfigService.AddHardware(recordingServer, connectionUri.AbsoluteUri, driver.Path, username, password);
				EnableHardwareAndSubDevices(hardware);
			});
			return hardware;
		}

		private async Task<ConnectionResponseData> GetAampServerConnectionStatusFromDriverAsync(ConfigurationItem hardware)
		{
			// Driver commands are addressed through the first speaker of the hardware, so hardware
			// without a speaker can't be queried.
			var speakerFqid = GetFirstSpeakerItemFqid(hardware);
			var driverCommandSender = new DriverCommandSender(speakerFqid);

			var timer = Stopwatch.StartNew();
			while (true)
			{
				try
				{
					// Each failed command inside the wait window is retried after one second,
					// which gives at most about 30 attempts. The first failure after the window
					// becomes a TimeoutException, and other exception types propagate unchanged.
					var responseJson = await driverCommandSender.SendGetCommandAsync(ConnectionEndpoint, string.Empty);
					return JsonConvert.DeserializeObject<ConnectionResponseData>(responseJson);
				}
				catch (DriverCommandException) when (timer.Elapsed < AampDriverStartWaitDuration)
				{
					// The driver doesn't start until a plugin that's using it requests the connection state, so retry
					await Task.Delay(1000);
				}
				catch (DriverCommandException)
				{
					throw new TimeoutException($"Check AAMP server connection status timed out after {AampDriverStartWaitDuration.TotalSeconds} seconds.");
				}
			}
		}

		private void UpdatePublicKeyOnHardware(ConfigurationItem hardware, string publicKey)
		{
			var driverSettingsItem = configApiUtilityService.GetDriverSettingsForHardware(hardware);
			var groupItem = driverSettingsItem.Children.First();
			// Uses the first property whose key contains PublicKey in the first settings group,
			// sets it without server-side validation, and then saves the driver settings item.
			var publicKeyProperty = groupItem.Properties.First(p => p.Key.Contains("PublicKey"));
			ConfigApiHelper.SetPropertyNoServerValidation(groupItem, publicKeyProperty.Key, publicKey);
			configApiUtilityService.SaveConfigItem(driverSettingsItem);
		}

		private void EnableHardwareAndSubDevices(ConfigurationItem hardware)
		{
			if (hardware == null || hardware.ItemType != "Hardware")
			{
				throw new ArgumentException("Invalid hardware item");
			}

			// The hardware itself is enabled, along with the sub-items in its speaker and metadata
			// folders.
			var items = new List<ConfigurationItem> { hardware };
			items.AddRange(configApiUtilityService.GetSubItemsForHardware(hardware, false,
																		  new List<string>
																		  {
																			 "SpeakerFolder",
																			 "MetadataFolder"
																		  }));
			items.ForEach(configItem => configApiUtilityService.SetEnabled(configItem, true));
		}

		private void SetEnableHardware(ConfigurationItem hardware, bool enable)
		{
			if (hardware == null || hardware.ItemType != "Hardware")
			{
				throw new ArgumentException("Invalid hardware item");
			}
			configApiUtilityService.SetEnabled(hardware, enable);
		}

		private void SaveSiteToAudioProConfig(ConfigurationItem hardware)
		{
			var speakerIds = GetSpeakerIdsForHardware(hardware);
			var hardwareId = Guid.Parse(ConfigApiHelper.GetProperty(hardware, "Id").Value);
			audioProConfigService.AddOrUpdateSite(new AudioProSite(hardwareId, speakerIds));
		}

		private List<Guid> GetSpeakerIdsForHardware(ConfigurationItem hardware)
		{
			var speakerFolderItems = configApiUtilityService.GetSubItemsForHardware(hardware, false, new List<string> { "SpeakerFolder" });
			return speakerFolderItems
			.Where(item => item.ItemType == "Speaker")
			.Select(speakerItem => Guid.Parse(ConfigApiHelper.GetProperty(speakerItem, "Id").Value)).ToList();
		}

		private FQID GetFirstSpeakerItemFqid(ConfigurationItem hardware)
		{
			var speakerId = GetSpeakerIdsForHardware(hardware).FirstOrDefault();
			// FirstOrDefault yields Guid.Empty for an empty list, which is treated as no speaker.
			if (speakerId == default(Guid)) { throw new ArgumentException("No valid speaker found.", nameof(speakerId)); }

			var speakerItem = VideoOS.Platform.Configuration.Instance.GetItem(speakerId, VideoOS.Platform.Kind.Speaker);
			// Returns null when the platform configuration returns no item for the id.
			return speakerItem?.FQID;
		}

		private AampServerManagementErrorType MapAampErrorCode(HttpStatusCode aampCode)
		{
			// Only 401 and 403 get their own error types; any other non-OK AAMP code maps to the
			// generic AAMP error.
			switch (aampCode)
			{
				case HttpStatusCode.Unauthorized:
					return AampServerManagementErrorType.AampAuthentication;
				case HttpStatusCode.Forbidden:
					return AampServerManagementErrorType.AampForbidden;
				default:
					return AampServerManagementErrorType.AampError;
			}
		}

		private async Task<AampConnectionResult> TryConnectWithPublicKeyAsync(
		ConfigurationItem hardware,
		string publicKey,
		Func<CertificateInfo, Task<bool>> onRemoteCertificateValidationFailedAsync)
		{
			// The key is saved and the hardware restarted before polling, so the polled status
			// reflects the key being tried.
			UpdatePublicKeyOnHardware(hardware, publicKey);
			await RebootHardwareAsync(hardware);

			ConnectionResponseData connectionResponse = await GetAampServerConnectionStatusFromDriverAsync(hardware);
			if (connectionResponse == null)
			{
				throw new Exception("Received empty response from server");
			}

			// Code is the driver's status and AampCode is the server's. Only OK from both counts
			// as success, and only then is the site saved.
			switch (connectionResponse.Code)
			{
				case HttpStatusCode.OK:
					HttpStatusCode aampCode = connectionResponse.AampCode
						?? throw new ArgumentNullException(nameof(connectionResponse.AampCode));

					if (aampCode == HttpStatusCode.OK)
					{
						SaveSiteToAudioProConfig(hardware);
						return AampConnectionResult.Success();
					}
					throw new AampServerManagementException(
						$"AAMP server responded with a bad error code: {aampCode}.",
						MapAampErrorCode(aampCode));

				// A bad gateway counts as a certificate problem only when certificate details came
				// back; otherwise it falls to the unexpected-code case.
				case HttpStatusCode.BadGateway when connectionResponse.CertificateInfo != null:
					return await HandleCertificateValidationFailureAsync(
						connectionResponse.CertificateInfo,
						onRemoteCertificateValidationFailedAsync);

				case HttpStatusCode.GatewayTimeout:
					throw new AampServerManagementException(
						"AAMP server couldn't be reached",
						AampServerManagementErrorType.AampNoConnection);

				default:
					throw new AampServerManagementException(
						$"Driver returned an unexpected error code: {connectionResponse.Code}",
						AampServerManagementErrorType.Unknown);
			}
		}

		private async Task RebootHardwareAsync(ConfigurationItem hardware)
		{
			// Disabling and then re-enabling the hardware serves as its restart.
			SetEnableHardware(hardware, false);
			// wait to make sure it is shutdown before starting again.
			await Task.Delay(3000);
			SetEnableHardware(hardware, true);
		}

		private async Task<AampConnectionResult> HandleCertificateValidationFailureAsync(
			CertificateInfo certificateInfo,
			Func<CertificateInfo, Task<bool>> onRemoteCertificateValidationFailedAsync)
		{
			// A certificate whose key equals the blocked resource value is refused outright,
			// without asking the caller.
			if (certificateInfo.PublicKeyString == Properties.Resources.BlockedAampCertificateKey)
			{
				throw new AampServerManagementException(
					"Unsecure AAMP server certificate",
					AampServerManagementErrorType.AampUnsafeServerCertificate);
			}

			// If the caller accepts, the result is a retry carrying the presented key, and the
			// loop in AddOrUpdateServerAsync writes that key to the hardware on its next pass.
			bool accepted = await onRemoteCertificateValidationFailedAsync(certificateInfo);
			return accepted
				? AampConnectionResult.RetryWithPublicKey(certificateInfo.PublicKeyString)
				: AampConnectionResult.Rejected();
		}
	}
}
