/*
 * Tracks whether the Audio Manager Pro server answers by calling its server info endpoint, and
 * keeps the outcome in IsConnected. Start runs one check synchronously, so IsConnected is set
 * before it returns, then launches a background loop that rechecks every minute until Dispose
 * cancels the shared token source. Only changes of state are logged, so a long outage produces a
 * single error line.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.AudioManagerProDriver.DriverFramework;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.AudioManagerProDriver.Util
{
    public class AampStatusMonitor : IDisposable
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);

        private readonly AampDriverConnectionManager connectionManager;
        private CancellationTokenSource cts;

        public AampStatusMonitor(AampDriverConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        public bool IsConnected { get; private set; }

        public void Start()
        {
            Log.Debug("AAMP status monitor starting...");
            cts = new CancellationTokenSource();
            // Blocks the caller for the first check; IsConnected starts false, so a success logs
            // once and a failure logs nothing.
            CheckConnectivityAsync(cts.Token).GetAwaiter().GetResult();
            Log.Debug(string.Format("AAMP status monitor started. IsConnected: {0}", IsConnected));
            // Not awaited: the loop runs on its own and ends when cts is cancelled.
            MonitorLoopAsync(cts.Token).Track(Tracker.Instance, "Connection monitor loop");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cts != null)
                {
                    try
                    {
                        // Cancel comes before Dispose so the pending delay in the loop throws
                        // TaskCanceledException and the loop exits; setting cts to null makes
                        // repeated Dispose calls do nothing.
                        cts.Cancel();
                        cts.Dispose();
                    }
                    catch (ObjectDisposedException) { }

                    cts = null;
                }
            }
        }

        private async Task MonitorLoopAsync(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // The loop waits first because Start has already run the initial check.
                    await Task.Delay(Interval, token);
                    await CheckConnectivityAsync(token);
                }
                catch (TaskCanceledException)
                {
                    // A cancelled Task.Delay throws TaskCanceledException, which is the normal way
                    // out of the loop.
                    break;
                }
                catch (Exception ex)
                {
                    Log.Error("Error in connectivity monitor loop", ex);
                    // This delay is outside the try, so a cancellation during it ends the task
                    // with an exception instead of through the break.
                    await Task.Delay(Interval, token);
                }
            }
        }

        private async Task CheckConnectivityAsync(CancellationToken token)
        {
            try
            {
                var aampServiceApi = connectionManager.GetAampApiService();
                // The call blocks on its result and is not given the token, so a check already in
                // progress runs to completion; any exception, including one from
                // GetAampApiService, counts as disconnected.
                aampServiceApi.GetServerInfoAsync().GetAwaiter().GetResult();
                if (!IsConnected)
                {
                    Log.Info("Successfully connected to AAMP.");
                    IsConnected = true;
                }
            }
            catch (Exception ex)
            {
                // Only a change from connected to disconnected is logged, which keeps repeated
                // failures from flooding the log.
                if (IsConnected)
                {
                    Log.Error($"AAMP connection check failed. {ex.Message}");
                    IsConnected = false;
                }
            }
        }
    }
}
