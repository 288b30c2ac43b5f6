/*
 * Outgoing body naming a command by id and the instance it should act on; the instance id is
 * written under the shorter JSON key "operationable".
 */
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data
{
    internal class CommandRequestData
    {
        public CommandRequestData(string commandId, string operationableInstanceId)
        {
            CommandId = commandId;
            OperationableInstanceId = operationableInstanceId;
        }

        [JsonProperty("commandId")]
        public string CommandId { get; }

        [JsonProperty("operationable")]
        public string OperationableInstanceId { get; }
    }
}
