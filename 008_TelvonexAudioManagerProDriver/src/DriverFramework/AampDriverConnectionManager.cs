/*
 * Holds the connection parameters for one audio manager server and supplies the API client that
 * the rest of the driver uses. Connect stores the address, credentials and optional public key,
 * fills in the MAC address and serial number from the hardware settings or generates them, and
 * then restarts the status monitor. GetAampApiService builds the API client lazily from those
 * stored values and keeps reusing it until one of them changes. Close and Dispose both stop the
 * monitor.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.AudioManagerProDriver.Util;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Managers;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;

namespace Telvonex.AudioManagerProDriver.DriverFramework
{
	[Localizable(false)]
	public class AampDriverConnectionManager : ConnectionManager, IDisposable
	{
		/// <summary>
		/// Set to true by Connect whenever any hardware setting is supplied, and never set back, so
		/// it stays true for the life of the instance and makes IsConnected depend on the monitor.
		/// </summary>
		private bool isConfiguredHardware;
		private Uri? connectUri;
		private NetworkCredential? networkCredential;
		/// <summary>
		/// If a later Connect has no public key setting, the key from an earlier Connect is kept.
		/// </summary>
		private string? publicKey;

		private AampStatusMonitor? connectivityMonitor;
		/// <summary>
		/// Cached client that GetAampApiService rebuilds when the address, key or credentials
		/// differ from the values it was built with.
		/// </summary>
		private IAampApiService? aampApiService;

		public AampDriverConnectionManager(AampDriverContainer container) : base(container)
		{
		}

		/// <summary>
		/// Hardware with no settings reports connected without checking the monitor; otherwise
		/// the monitor's state is reported, and not connected while no monitor is running.
		/// </summary>
		public override bool IsConnected => !isConfiguredHardware || (connectivityMonitor?.IsConnected ?? false);

		/// <summary>
		/// Stays null until Connect runs.
		/// </summary>
		public string MacAddress { get; private set; } = null!;
		public string SerialNumber { get; private set; } = null!;

		public override void Connect(Uri uri, string userName, SecureString password, System.Collections.Generic.ICollection<HardwareSetting> hardwareSettings)
		{
			try
			{
				connectUri = uri;
				networkCredential = new NetworkCredential(userName, password);
				if (hardwareSettings.Any()) { isConfiguredHardware = true; }

				// When the settings lack these keys, each Connect produces a new random MAC
				// address and a new GUID serial number.
				MacAddress = TryGetHardwareSetting(hardwareSettings, "MacAddress", out var macAddress) ? macAddress! : GenerateMacAddress();
				SerialNumber = TryGetHardwareSetting(hardwareSettings, "SerialNumber", out var serialNumber) ? serialNumber! : GenerateGuidString();
				if (TryGetHardwareSetting(hardwareSettings, Definitions.PublicKeySettingKey, out var publicKey))
				{
					this.publicKey = publicKey;
				}

				Log.Debug("Connecting to TELVONEX Audio Manager Pro Server " + $"({SerialNumber} -> {uri})...");

				// Disposes any monitor from an earlier Connect so that a reconnect doesn't leave
				// two monitors running.
				connectivityMonitor?.Dispose();
				connectivityMonitor = new AampStatusMonitor(this);
				connectivityMonitor.Start();
			}
			catch (Exception e)
			{
				// The exception is recorded but not rethrown, so Connect returns normally; if no
				// monitor was started, configured hardware reports not connected.
				Tracker.Instance.TrackError("AAMP Driver Connect Error", e);
			}
		}

		public override void Close()
		{
			Log.Debug("Closing connection to TELVONEX Audio Manager Pro Server " + $"({SerialNumber} -> {connectUri})...");

			connectivityMonitor?.Dispose();
			connectivityMonitor = null;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this); 
		}

		public IAampApiService GetAampApiService()
		{
			// Connect must run before this method can build a client.
			if(connectUri == null)
			{
				throw new InvalidOperationException("Connection address not set");
			}

			// A client is reused only if every connection value still matches; the passwords are
			// compared as plain strings taken from the NetworkCredential objects.
			if (aampApiService is not null &&
				aampApiService.Address == connectUri &&
				aampApiService.PublicKey == publicKey &&
				aampApiService.NetworkCredential?.UserName == networkCredential?.UserName &&
				aampApiService.NetworkCredential?.Password == networkCredential?.Password)
			{
				return aampApiService;
			}
			
			(aampApiService as IDisposable)?.Dispose();
			aampApiService = new AampApiService(networkCredential, publicKey, connectUri);
			return aampApiService;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Log.Debug("Disposing connection to TELVONEX Audio Manager Pro Server " + $"({SerialNumber} -> {connectUri})...");

				if (connectivityMonitor != null)
				{
					connectivityMonitor.Dispose();
					connectivityMonitor = null;
				}
			}
		}

		private static string GenerateMacAddress()
		{
			byte[] randMac = new byte[6];
			using (var rng = RandomNumberGenerator.Create())
			{
				rng.GetBytes(randMac);
			}

			// Clears the lowest bit and sets the second-lowest bit of the first byte, which marks
			// the address as unicast and locally administered. For example, a random 0xFF becomes
			// 0xFE and 0x01 becomes 0x02.
			randMac[0] = (byte)((randMac[0] & 0b11111110) | 0b00000010);
			return string.Join(":", randMac.Select(b => b.ToString("X2")));
		}

		private static string GenerateGuidString() => Guid.NewGuid().ToString().ToLower();

		private static bool TryGetHardwareSetting(System.Collections.Generic.ICollection<HardwareSetting> hardwareSettings, string setting, out string? value)
		{
			// The key match is ordinal and case-sensitive, and the first match wins when a key
			// appears twice; a setting whose value is null counts as absent.
			value = hardwareSettings.FirstOrDefault(hs => hs.Key.Equals(setting))?.Value;
			return value != null;
		}
	}
}
