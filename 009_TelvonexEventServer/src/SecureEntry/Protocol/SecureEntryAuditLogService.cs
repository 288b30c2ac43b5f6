/*
 * Receives audit-log batches from the WebSocket client, hands each one to AuditLogsReceived
 * subscribers and acknowledges it. The constructor subscribes to MessageReceived and Dispose
 * unsubscribes. Only envelopes of type auditBatch are handled. Every batch is counted and acked by
 * its ack id on the connection it came in on. This happens even when no subscriber is attached or
 * a subscriber throws, because such failures are only tracked.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol.Data;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.EventServer.SecureEntry.Util;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
    internal class SecureEntryAuditLogService : ISecureEntryAuditLogService, IDisposable
    {
        private IWsClient secureEntryWsClient;
        private bool disposedValue;

        [Localizable(false)]
        private readonly ThroughputTracker throughputTracker = new ThroughputTracker("AuditLog", 10);

        public SecureEntryAuditLogService(IWsClient wsClient)
        {
            secureEntryWsClient = wsClient;
            secureEntryWsClient.MessageReceived += SecureEntryWsClient_MessageReceived;
        }

        /// <summary>
        /// Is fired when audit logs has been received
        /// </summary>
        public event EventHandler<SecureEntryAuditLogsReceivedArgs> AuditLogsReceived;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    secureEntryWsClient.MessageReceived -= SecureEntryWsClient_MessageReceived;
                }

                disposedValue = true;
            }
        }

        private void HandleBatch(AuditLogBatchData auditLogsBatchData, string connectionContext)
        {
            try
            {
                // With no subscriber, the throw routes this case into the catch so it is tracked
                // like a handler failure; the batch itself is not kept.
                if (AuditLogsReceived != null)
                {
                    AuditLogsReceived?.Invoke(this, new SecureEntryAuditLogsReceivedArgs(auditLogsBatchData));
                }
                else
                {
                    throw new InvalidOperationException("No receiver available");
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Audit Log Batch Error", ex, $"AckId: {auditLogsBatchData.AckId}");
            }

            // This runs after the try, so counting and acking happen whatever the subscriber did.
            throughputTracker.Add(auditLogsBatchData.AuditLogs.Count);
            // The ack is not awaited: the receive handler returns while the send runs, and the
            // task is handed to Track under this name.
            AckBatchAsync(auditLogsBatchData.AckId, connectionContext).Track(Tracker.Instance, "Ack Audit Logs Batch");
        }

        private async Task AckBatchAsync(int ackId, string connectionContext)
        {
            try
            {
                // The message context is null; the connection context ties the ack to the
                // connection the batch came from.
                await secureEntryWsClient.SendMessageAsync("auditBatchAck", new AuditLogsBatchAckData(ackId), null, connectionContext);
            }
            catch (SecureEntryWsConnectionContextChangedException)
            {
                // The connection changed after the batch arrived, so the ack is dropped and only a
                // debug line is written.
                Log.Debug($"Audit log batch ack ({ackId}) was not sent since connection was reset");
            }
            catch (SecureEntryWsException ex)
            {
                Log.Error($"Could not ack audit logs batch ({ackId}).", ex);
            }
        }

        private void SecureEntryWsClient_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Response response = new Response(e.Envelope.Data, e.Envelope.Code);

            // Other message types on the shared client are ignored here.
            if (e.Envelope.Type.Equals("auditBatch"))
            {
                HandleBatch(response.GetData<AuditLogBatchData>(), e.ConnectionContext);
            }
        }
    }
}
