/*
 * Caches connection info obtained from a secure-connection authorization call and tells listeners
 * when it expires. Each GetConnectionInfoAsync call renews the cached info if it is missing,
 * forced, or within a minute of expiry. It then rearms a one-shot timer that raises
 * ConnectionInfoExpired at the actual expiry time. Dispose stops the timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using Telvonex.LoggerRegistryConfig;

namespace CameraAssistantExtension.SecureEntry.Services
{
    internal class ConnectionInfoProvider : IConnectionInfoProvider, IDisposable
    {
        /// <summary>
        /// Renewal happens early. With info expiring at 10:00:00, a call at 9:59:30 sees 30 seconds
        /// left, which is under this margin, so it fetches new info.
        /// </summary>
        private readonly TimeSpan connectionInfoExpireMargin = TimeSpan.FromMinutes(1);
        private readonly ISecureConnectionClient secureConnectionClient;

        private ConnectionInfo connectionInfo;

        private Timer expirationTimer;
        private bool disposedValue;

        public ConnectionInfoProvider()
        {
            secureConnectionClient = new SecureConnectionClient(OptimizerMessages.SecureEntryAuth);
        }

        public event EventHandler ConnectionInfoExpired;

        public async Task<ConnectionInfo> GetConnectionInfoAsync(CancellationToken ct, bool forceRenew = false)
        {
            bool connectionInfoIsExpired = connectionInfo == null ||
                forceRenew ||
                connectionInfo.ExpireTimeUtc - DateTime.UtcNow < connectionInfoExpireMargin;

            if (connectionInfoIsExpired)
            {
                await UpdateConnectionInfoAsync(ct);
            }

            // This runs on every call, not only after a renewal, so the timer always tracks the
            // info currently cached.
            SetUpConnectionInfoExpiredTrigger();
            return connectionInfo;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    expirationTimer?.Dispose();
                }
                disposedValue = true;
            }
        }

        private async Task UpdateConnectionInfoAsync(CancellationToken ct)
        {
            connectionInfo = await secureConnectionClient.AuthorizeAsync(KnownEndpoint.Mendel, ct);
            Log.Debug($"Connection info renewed, expires in {(connectionInfo.ExpireTimeUtc - DateTime.UtcNow).TotalMinutes:0} minutes");
        }

        private void SetUpConnectionInfoExpiredTrigger()
        {
            expirationTimer?.Dispose();
            var expireIn = connectionInfo.ExpireTimeUtc - DateTime.UtcNow;

            // Info that has already expired raises the event synchronously on the caller's thread
            // instead of scheduling a timer.
            if (expireIn.Ticks <= 0)
            {
                ConnectionInfoExpired?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The timer fires only once, and the event then runs on a thread-pool thread.
            expirationTimer = new Timer(_ => ConnectionInfoExpired?.Invoke(this, EventArgs.Empty), null, expireIn, Timeout.InfiniteTimeSpan);
        }
    }
}
