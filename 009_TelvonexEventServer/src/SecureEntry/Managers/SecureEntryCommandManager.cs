/*
 * Executes access control commands by sending a command request over the shared web socket client,
 * then reports success or failure to the platform as a command result.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using System;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    class SecureEntryCommandManager : VideoOS.Platform.AccessControl.Plugin.ACCommandManager
    {
        public override VideoOS.Platform.AccessControl.Plugin.ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId)
        {
            try
            {
                // Blocks the synchronous platform call until the request finishes; any exception,
                // from sending or from tracking, becomes a failed result carrying the exception
                // message.
                TriggerCommandAsync(commandTypeId, operationableInstanceId).GetAwaiter().GetResult();
                return new VideoOS.Platform.AccessControl.Plugin.ACCommandResult(true);
            }
            catch (Exception ex)
            {
                return new VideoOS.Platform.AccessControl.Plugin.ACCommandResult(false, ex.Message);
            }
        }

        private async Task TriggerCommandAsync(string commandTypeId, string operationableInstanceId)
        {
            var req = new CommandRequestData(commandTypeId, operationableInstanceId);
            await SecureEntryWsClient.Instance.RequestAsync("commandRequest", req);

            // Tracking runs only after the request completes without throwing.
            Tracker.Instance.TrackEvent("Access Control Command Triggered", "CommandType", commandTypeId);
        }
    }
}
