/*
 * Sends a call request to a device as two GET requests. An expected failure on the first request
 * is ignored, and the second request is sent either way. Expected driver failures give false and
 * other failures propagate.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Threading.Tasks;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Network;
    using VideoOS.Platform;

    internal class NdsCallAction : DriverCommandBaseAction
    {
        private readonly string path = "telvonex-cgi/io/virtualinput.cgi";
        private readonly string request = "action=1%3A%2F1000%5C";
        private readonly string pathA8207 = "vapix/axdsapi?";
        private readonly string requestA8207 = "action=InjectKeySequence&KeySequence=%22C%22%22";

        public NdsCallAction(FQID actionItem) : base(actionItem)
        {
        }

        public override async Task<bool> ExecuteAsync()
        {
            try
            {
                IDeviceDriver deviceDriver = new DriverCommandSender(ActionItemFqid);
                // Swallowing only expected failures here lets the second request go out when the
                // first endpoint is not available.
                try
                {
                    await SendGetAsync(deviceDriver, path, request);
                }
                catch (Exception ex) when (IsExpectedDriverCommandException(ex))
                {
                }

                // Sent even when the first request succeeded.
                await SendGetAsync(deviceDriver, pathA8207, requestA8207);
                return true;
            }
            catch (Exception e)
            {
                // Unexpected exceptions propagate; expected driver failures become false.
                if (!IsExpectedDriverCommandException(e))
                {
                    throw;
                }

                return false;
            }
        }
    }
}
