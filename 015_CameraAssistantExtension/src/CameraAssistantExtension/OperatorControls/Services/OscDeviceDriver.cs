/*
 * Adapts the common network device driver to the OSC IDeviceDriver interface by forwarding GET and
 * POST calls and keeping the text of the most recent response.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Osc.Api;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class OscDeviceDriver : IDeviceDriver
    {
        private readonly Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver;

        public OscDeviceDriver(Telvonex.OptimizerCommon.Network.IDeviceDriver deviceDriver)
        {
            this.deviceDriver = deviceDriver;
        }

        /// <summary>
        /// Both send methods share this property, and it is set only after the awaited call
        /// succeeds, so a failed request leaves the previous response in place.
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
