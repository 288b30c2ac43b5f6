/*
 * Batch of audit log entries read from the JSON key "audit", together with an integer ackId; both
 * are set only by the constructor Json.NET calls.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    internal class AuditLogBatchData
    {
        [JsonConstructor]
        public AuditLogBatchData(List<AuditLog> auditLogs, int ackId)
        {
            AuditLogs = auditLogs;
            AckId = ackId;
        }

        [JsonProperty("audit")]
        public List<AuditLog> AuditLogs { get; }
        [JsonProperty("ackId")]
        public int AckId { get; }
    }
}
