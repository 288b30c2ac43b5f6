/*
 * Outgoing message body holding only the integer ackId, written to JSON as "ackId".
 */
using Newtonsoft.Json;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class AuditLogsBatchAckData
    {
        public AuditLogsBatchAckData(int ackId)
        {
            AckId = ackId;
        }

        [JsonProperty("ackId")]
        public int AckId { get; }
    }
}
