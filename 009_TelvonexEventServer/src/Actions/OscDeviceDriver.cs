/*
 * Adapts the optimizer's device driver to the OSC library's driver interface by forwarding each
 * GET or POST, with its cancellation token, to the wrapped driver. The raw response of each
 * completed call is also stored for later reading.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Osc.Api;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Wrapper in front of the Telvonex.OptimizerCommon.Network.IDeviceDriver making it compatible with the Telvonex.Osc's own IDeviceDriver
	/// </summary>
	internal class OscDeviceDriver : Telvonex.Osc.Api.IDeviceDriver
	{
		private readonly Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver;

		public OscDeviceDriver(Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver)
		{
			this.deviceDriver = deviceDriver;
		}

		/// <summary>
		/// Null until a call completes. A call that throws leaves the previous value, and
		/// overlapping calls leave whichever response was assigned last.
		/// </summary>
		public string LastResponse { get; private set; }

		public async Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken))
		{
			LastResponse = await deviceDriver.SendGetCommandAsync(path, query, ct);
			return LastResponse;
		}

		public async Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken))
		{
			LastResponse = await deviceDriver.SendPostCommandAsync(path, postData, ct);
			return LastResponse;
		}
	}
}
