/*
 * Event data holding one audit-log batch, decoded from an auditBatch message and raised by the
 * audit log service.
 */
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class SecureEntryAuditLogsReceivedArgs : EventArgs
    {
        public SecureEntryAuditLogsReceivedArgs(AuditLogBatchData auditLogBatchData)
        {
            AuditLogBatchData = auditLogBatchData;
        }

        public AuditLogBatchData AuditLogBatchData { get; }
    }
}
