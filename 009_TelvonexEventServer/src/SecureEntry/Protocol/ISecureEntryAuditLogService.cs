using System;

namespace Telvonex.EventServer.SecureEntry.Protocol
{
	/// <summary>
	/// Disposing the service is expected to stop audit log delivery. Handlers must tolerate logs
	/// arriving out of order.
	/// </summary>
	internal interface ISecureEntryAuditLogService : IDisposable
	{
		/// <summary>
		/// Triggered when audit logs are received.
		/// There is no guarantee that logs are received in the right order.
		/// </summary>
		event EventHandler<SecureEntryAuditLogsReceivedArgs> AuditLogsReceived;
	}
}
