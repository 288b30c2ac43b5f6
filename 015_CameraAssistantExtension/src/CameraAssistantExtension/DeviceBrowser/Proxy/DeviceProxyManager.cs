/*
 * Lets a device be reached through a tunnel on a bridge service running on the device's recording
 * server host, but only while the DeviceBridge feature flag is on. GetProxyDeviceAsync first
 * reuses the newest unexpired tunnel for the device. Otherwise it probes the host once with a HEAD
 * request and caches the result in proxyMap, trims the FIFO tunnelQueue, POSTs a new tunnel and
 * wraps the device in a ProxyDevice that points at the bridge port over HTTPS. Tunnel expiry is
 * judged on the client clock by shifting the server's expiry time by the offset taken from the
 * probe's Date header. TerminateAllAsync deletes every queued tunnel.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceBrowser.Proxy
{
	internal class DeviceProxyManager : IDeviceProxyManager
	{
		/// <summary>
		/// Every configuration API call goes to this port on the recording server host, always over
		/// HTTPS.
		/// </summary>
		private const int DeviceAssistantBridgeConfigurationPort = 48415;
		
		/// <summary>
		/// AddNewTunnelAsync trims the queue to one below this limit before creating a tunnel, so
		/// this manager keeps at most five queued tunnels.
		/// </summary>
		private const int MaxNumberOfConcurrentTunnels = 5;

		[Localizable(false)]
		private const string BaseApiPath = "api/configuration";

		[Localizable(false)]
		private const string BaseApiTunnelsPath = "api/configuration/tunnels";

		[Localizable(false)]
		private const string JsonMediaType = "application/json";

		/// <summary>
		/// The flag is read once, when the manager is constructed; if it is false,
		/// GetProxyDeviceAsync hands back the device it was given.
		/// </summary>
		private readonly bool enableProxySupport = Telvonex.OptimizerCommon.FeatureFlags.DeviceBridge;

		/// <summary>
		/// Keyed by proxy host, and each entry holds the result of that host's first probe. This
		/// class only ever adds entries with TryAdd, so an unavailable result stays cached for the
		/// host.
		/// </summary>
		private readonly ConcurrentDictionary<string, ProxyEndPointInfo> proxyMap = new ConcurrentDictionary<string, ProxyEndPointInfo>();

		/// <summary>
		/// Tunnels are held in creation order, and trimming deletes from the front, so the oldest
		/// tunnel goes first. The same device can appear more than once.
		/// </summary>
		private readonly ConcurrentQueue<KeyValuePair<Device, TunnelConfiguration>> tunnelQueue = new ConcurrentQueue<KeyValuePair<Device, TunnelConfiguration>>();

		public async Task<Device> GetProxyDeviceAsync(Device device)
		{
			if (!enableProxySupport)
			{
				return device;
			}

			if (!TryGetExistingTunnel(device, out TunnelConfiguration configuration))
			{
				// The details are fetched before the probe. CreateAsync needs
				// device.SecurityOptions to have a value and throws ArgumentException when it does
				// not.
				await device.RequestDeviceDetailsAsync();

				if (!await IsProxyAvailableAsync(device))
				{
					return device;
				}

				configuration = await AddNewTunnelAsync(device);
			}

			// The returned device keeps all of the original device's data but points at the bridge
			// host and the tunnel port, using HTTPS with certificate and hostname validation.
			return new ProxyDevice(device, GetProxyHost(device), configuration.ProxyPort, Uri.UriSchemeHttps, SecurityOptions.ForceHttps | SecurityOptions.ValidateCertificate | SecurityOptions.ValidateHostname);
		}

		public async Task TerminateAllAsync()
		{
			// A limit of zero makes TrimQueueAsync dequeue and delete every tunnel. An HTTP
			// failure is logged, and the loop then moves on to the next tunnel.
			await TrimQueueAsync(maxCount: 0);
		}

		private bool TryGetExistingTunnel(Device device, out TunnelConfiguration configuration)
		{
			// LastOrDefault picks the newest entry for this device. When there is no entry, the
			// default pair has a null Value, so the method returns false.
			configuration = tunnelQueue.LastOrDefault(t => t.Key == device).Value;

			if (configuration != null)
			{
				if (IsTunnelActive(device, configuration))
				{
					return true;
				}
				else
				{
					Log.Debug($"Tunnel for {device.Name} has expired");
					// The expired entry stays in the queue. The tunnel that replaces it is
					// enqueued after it, and because lookups take the last match, later lookups
					// find the new one.
					configuration = null;
					return false;
				}
			}

			return false;
		}

		private bool IsTunnelActive(Device device, TunnelConfiguration configuration)
		{
			var proxyHost = GetProxyHost(device);
			// This relies on the proxyMap entry that IsProxyAvailableAsync added for the host
			// before the tunnel was created. For example, if the client clock is 5 s ahead of the
			// server, a server expiry is compared as 5 s later.
			var estimatedClientExpireTime = proxyMap[proxyHost].GetClientTime(configuration.ExpireUtc);
			return DateTime.UtcNow < estimatedClientExpireTime;
		}

		private async Task<TunnelConfiguration> AddNewTunnelAsync(Device device)
		{
			// Room is made before the tunnel is created. With 5 tunnels queued, the queue is
			// trimmed to 4, and the new tunnel brings it back to 5.
			await TrimQueueAsync(maxCount: MaxNumberOfConcurrentTunnels - 1);

			var configuration = await CreateAsync(device);
			// The tunnel is enqueued only after CreateAsync returns. If CreateAsync throws,
			// including MaxTunnelCountReachedException, the exception reaches the caller and
			// nothing is queued.
			tunnelQueue.Enqueue(new KeyValuePair<Device, TunnelConfiguration>(device, configuration));
			Log.Debug($"New tunnel created for {device.Name} " + $"[{GetProxyHost(device)}:{configuration.ProxyPort} -> " + $"{configuration.DestinationAddress}]");

			return configuration;
		}

		private async Task TrimQueueAsync(int maxCount)
		{
			while (tunnelQueue.Count > maxCount)
			{
				// The tunnel leaves the queue before its delete call, so a delete that fails still
				// drops it from the queue.
				tunnelQueue.TryDequeue(out KeyValuePair<Device, TunnelConfiguration> tunnel);

				try
				{
					// Only HttpRequestException is caught. Any other exception stops the trim and
					// propagates to the caller.
					await DeleteAsync(tunnel.Key, tunnel.Value);
				}
				catch (HttpRequestException ex)
				{
					Log.Error($"Failed to terminate tunnel: {tunnel.Value.DestinationAddress}. {ex.Message}");
				}
			}
		}

		private async Task<bool> IsProxyAvailableAsync(Device device)
		{
			var proxyHost = GetProxyHost(device);
			// A device with no recording server host is treated as having no bridge, and no probe
			// is sent.
			if (string.IsNullOrEmpty(proxyHost))
			{
				return false;
			}

			if (!proxyMap.TryGetValue(proxyHost, out ProxyEndPointInfo proxyEndPointInfo))
			{
				// The first probe for a host is cached, so later devices on the same host reuse
				// its result without probing again.
				proxyEndPointInfo = await PingAsync(device);
				proxyMap.TryAdd(proxyHost, proxyEndPointInfo);
			}

			return proxyEndPointInfo.IsAvailable;
		}

		private async Task<ProxyEndPointInfo> PingAsync(Device device)
		{
			var apiUri = CreateApiUri(GetProxyHost(device), BaseApiPath);

			try
			{
				using (var client = CreateHttpClient())
				{
					// Any HTTP reply counts as detection, and availability follows the success
					// status. Only failures at the transport or TLS level reach the catch block.
					var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, apiUri));
					Log.Info($"Device bridge detected at {apiUri}");
					return new ProxyEndPointInfo(response.IsSuccessStatusCode, GetServerTimeUtcFromResponse(response));
				}
			}
			catch (HttpRequestException ex)
			{
				// Searching the inner exception chain separates a TLS authentication failure, such
				// as a certificate rejected by ValidateProxyCertificate, from the case where no
				// bridge is present.
				var authException = FindInnerExceptionOfType<AuthenticationException>(ex);
				if (authException != null)
				{
					Log.Error($"Authentication to device bridge at {apiUri} failed. {authException.Message}");
				}
				else
				{
					Log.Debug($"No device bridge detected at {apiUri}. {ex.Message}");
				}
				// No server time is passed here, so the clock offset for this host stays zero.
				return new ProxyEndPointInfo(isAvailable: false);
			}
		}

		private DateTime GetServerTimeUtcFromResponse(HttpResponseMessage response)
		{
			if (response.Headers.Date != null)
			{
				return response.Headers.Date.Value.UtcDateTime;
			}
			// The default value tells ProxyEndPointInfo that there is no server time, which gives
			// a zero clock offset.
			return default(DateTime);
		}

		private async Task<TunnelConfiguration> CreateAsync(Device device)
		{
			var proxyHost = GetProxyHost(device);
			if (!device.SecurityOptions.HasValue) throw new ArgumentException("Device's security options not set");
			var so = device.SecurityOptions.Value;
			using (var client = CreateHttpClient())
			{
				// The bridge receives the real device address, along with whether to validate that
				// device's certificate and hostname, taken from the device's own security options.
				var settings = new TunnelSettings(device.Address, so.HasFlag(SecurityOptions.ValidateCertificate), so.HasFlag(SecurityOptions.ValidateHostname));
				var json = Newtonsoft.Json.JsonConvert.SerializeObject(settings);
				var requestUri = CreateApiUri(proxyHost, BaseApiTunnelsPath);
				var content = new StringContent(json, Encoding.UTF8, JsonMediaType);
				var response = await client.PostAsync(requestUri, content);
				// A 503 response is turned into a distinct exception before
				// EnsureSuccessStatusCode runs, so callers can tell the bridge's tunnel limit
				// apart from other HTTP failures.
				if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
				{
					throw new MaxTunnelCountReachedException("The maximum number of tunnels have been reached");
				}

				response.EnsureSuccessStatusCode();
				// The response body is built into a TunnelConfiguration through its JSON
				// constructor.
				return Newtonsoft.Json.JsonConvert.DeserializeObject<TunnelConfiguration>(await response.Content.ReadAsStringAsync());
			}
		}

		private async Task DeleteAsync(Device device, TunnelConfiguration tunnelConfiguration)
		{
			var proxyHost = GetProxyHost(device);
			using (var client = CreateHttpClient())
			{
				var requestUri = CreateApiUri(proxyHost, $"{BaseApiTunnelsPath}/{tunnelConfiguration.Id}");
				var response = await client.DeleteAsync(requestUri);
				// A 404 response means the tunnel is already gone, so it is not treated as an
				// error and trimming goes on.
				if (response.StatusCode != HttpStatusCode.NotFound)
				{
					response.EnsureSuccessStatusCode();
				}
			}
		}

		private string GetProxyHost(Device device) { return device.RecordingServerHost; }

		private Uri CreateApiUri(string proxyHost, string path)
		{
			return new UriBuilder()
			{
				Host = proxyHost,
				Port = DeviceAssistantBridgeConfigurationPort,
				Scheme = Uri.UriSchemeHttps,
				Path = path
			}.Uri;
		}

		private HttpClient CreateHttpClient()
		{
			// Each call creates a new handler, which is disposed together with its client in the
			// callers' using blocks. Redirects are off and only TLS 1.2 is allowed.
			var handler = new HttpClientHandler
			{
				AllowAutoRedirect = false,
				SslProtocols = SslProtocols.Tls12,
				ServerCertificateCustomValidationCallback = ValidateProxyCertificate
			};

			return new HttpClient(handler);
		}

		private bool ValidateProxyCertificate(HttpRequestMessage message, X509Certificate2 certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// A certificate is accepted only when there are no policy errors. Any error is logged
			// and the handshake is refused, which is the AuthenticationException that PingAsync
			// searches for.
			if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
			{
				return true;
			}

			Log.Error($"Bridge Certificate policy errors: {sslPolicyErrors}");

			return false;
		}

		private T FindInnerExceptionOfType<T>(Exception ex) where T : Exception
		{
			// The method checks the exception itself and then its inner exceptions recursively. It
			// returns null when the chain ends or when ex is null.
			if (ex is T t)
			{
				return t;
			}
			else if (ex?.InnerException != null)
			{
				return FindInnerExceptionOfType<T>(ex.InnerException);
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// CreateAsync throws this when the bridge answers the tunnel POST with 503.
	/// </summary>
	[Serializable]
	internal class MaxTunnelCountReachedException : Exception
	{
		public MaxTunnelCountReachedException()
		{
		}

		public MaxTunnelCountReachedException(string message) : base(message)
		{
		}

		public MaxTunnelCountReachedException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected MaxTunnelCountReachedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// Passes every property of the wrapped device to the base constructor and adds the proxy
	/// endpoint to it.
	/// </summary>
	internal class ProxyDevice : Device, IProxyDevice
	{
		public ProxyDevice(Device device, string proxyHost, int proxyPort, string proxyScheme, SecurityOptions proxySecurityOptions)
			: base(device.Name, device.Id, device.DeviceType, device.Host, device.RecordingServerHost, device.Model, device.FirmwareVersion, device.SerialNumber, device.UserName, device.Password, device.HttpPort, device.HttpsPort, device.ParentFolder, device.RelatedFolders, device.SecurityOptions, device.UserData, device.DetailsRequestCallback, device.IsComplete, device.CameraFqid)
		{
			ProxyHost = proxyHost;
			ProxyPort = proxyPort;
			ProxyScheme = proxyScheme;
			ProxySecurityOptions = proxySecurityOptions;
		}

		public string ProxyHost { get; }

		public int ProxyPort { get; }

		public string ProxyScheme { get; }

		public SecurityOptions ProxySecurityOptions { get; }

		public string ProxyAddress => CreateAddress();

		private string CreateAddress()
		{
			var uriBuilder = new UriBuilder();
			uriBuilder.Scheme = ProxyScheme;
			uriBuilder.Host = ProxyHost;
			uriBuilder.Port = ProxyPort;
			return uriBuilder.ToString();
		}
	}

	/// <summary>
	/// Holds a bridge's availability together with the clock offset between server and client, both
	/// captured at probe time.
	/// </summary>
	internal class ProxyEndPointInfo
	{
		private readonly TimeSpan serverToClientClockOffset;

		public ProxyEndPointInfo(bool isAvailable, DateTime serverTimeNowUtc = default(DateTime))
		{
			IsAvailable = isAvailable;
			if (serverTimeNowUtc != default(DateTime))
			{
				if (serverTimeNowUtc.Kind != DateTimeKind.Utc)
				{
					throw new ArgumentException("serverTimeNowUtc must be of kind Utc");
				}

				// The offset is positive when the client clock is ahead. If the client reads 5 s
				// later than the server's Date header, the offset is +5 s.
				serverToClientClockOffset = DateTime.UtcNow - serverTimeNowUtc;
			}
			else
			{
				serverToClientClockOffset = default(TimeSpan);
			}
		}

		public bool IsAvailable { get; }

		public DateTime GetClientTime(DateTime serverTimeUtc)
		{
			if (serverTimeUtc.Kind != DateTimeKind.Utc)
			{
				throw new ArgumentException("serverTimeUtc must be of kind Utc");
			}

			// For example, a server expiry plus an offset of +5 s gives the client time 5 s after
			// it. With a zero offset, the server time is returned unchanged.
			return serverTimeUtc + serverToClientClockOffset;
		}
	}

	/// <summary>
	/// Built from the bridge's JSON response to the tunnel POST. The constructor always sets State
	/// to TunnelState.None.
	/// </summary>
	internal class TunnelConfiguration
	{
		[Newtonsoft.Json.JsonConstructor]
		public TunnelConfiguration(long id, int proxyPort, string destinationAddress, DateTime expireUtc)
		{
			Id = id;
			State = TunnelState.None;
			ProxyPort = proxyPort;
			DestinationAddress = destinationAddress;
			ExpireUtc = expireUtc;
		}

		[Newtonsoft.Json.JsonProperty("id")]
		public long Id { get; set; }

		[Newtonsoft.Json.JsonProperty("state")]
		public string State { get; }

		[Newtonsoft.Json.JsonProperty("proxyPort")]
		public int ProxyPort { get; }

		[Newtonsoft.Json.JsonProperty("destinationAddress")]
		public string DestinationAddress { get; }

		[Newtonsoft.Json.JsonProperty("expireUtc")]
		public DateTime ExpireUtc { get; }
	}


	/// <summary>
	/// Serialized as the body of the tunnel POST, using the property names as they are.
	/// </summary>
	internal class TunnelSettings
	{
		[Newtonsoft.Json.JsonConstructor]
		public TunnelSettings(string destinationAddress, bool validateDestinationCertificate, bool validateDestinationHostname)
		{
			DestinationAddress = destinationAddress;
			ValidateDestinationCertificate = validateDestinationCertificate;
			ValidateDestinationHostname = validateDestinationHostname;
		}

		public string DestinationAddress { get; }

		public bool ValidateDestinationCertificate { get; }

		public bool ValidateDestinationHostname { get; }
	}

	/// <summary>
	/// The string values that tunnel states take.
	/// </summary>
	[Localizable(false)]
	internal class TunnelState
	{
		public static string None { get => "none"; }

		public static string Running { get => "running"; }

		public static string Expired { get => "expired"; }

		public static string Error { get => "error"; }

		public static string Deleted { get => "deleted"; }
	}
}
