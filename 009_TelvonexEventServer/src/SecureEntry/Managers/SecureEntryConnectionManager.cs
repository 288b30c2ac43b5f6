/*
 * Keeps the shared web socket client connected for as long as the platform wants a connection.
 * Connect records that wish and starts a loop that calls StartAsync, waiting five seconds after
 * each failure, until the client reports connected. Disconnect clears the wish and cancels any
 * pending wait. The client's ConnectionStateChanged event is forwarded to the platform only on
 * real changes, and a drop while a connection is wanted starts the loop again.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    class SecureEntryConnectionManager : VideoOS.Platform.AccessControl.Plugin.ACConnectionManager, IDisposable
    {
        private CancellationTokenSource cts;

        /// <summary>
        /// Holds what the platform last asked for; it decides whether a lost connection triggers a
        /// reconnect.
        /// </summary>
        private bool isDesiredStateConnected = false;
        /// <summary>
        /// Holds the last known client state, seeded in the constructor so that only real changes
        /// are forwarded.
        /// </summary>
        private bool isWsClientConnected;
        /// <summary>
        /// Stops a second retry loop from starting while one is already running.
        /// </summary>
        private bool isReconnecting = false;

        private readonly TimeSpan reconnectDelay = TimeSpan.FromSeconds(5);

        public SecureEntryConnectionManager()
        {
            isWsClientConnected = SecureEntryWsClient.Instance.IsConnected;
            SecureEntryWsClient.Instance.ConnectionStateChanged += WsClient_ConnectionStateChanged;
        }

        public override void Connect()
        {
            Log.Debug("Connect: Secure entry system");

            isDesiredStateConnected = true;

            cts?.Cancel();
            cts = new CancellationTokenSource();

            ConnectWebSocketAsync().Track(Tracker.Instance, "Start Web Socket Connection");
        }

        public override void Disconnect()
        {
            Log.Debug("Disconnect: Secure entry system");

            isDesiredStateConnected = false;
            cts?.Cancel();
            cts?.Dispose();
            cts = null;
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
                SecureEntryWsClient.Instance.ConnectionStateChanged -= WsClient_ConnectionStateChanged;

                if (cts != null)
                {
                    try
                    {
                        cts.Cancel();
                        cts.Dispose();
                    }
                    catch (ObjectDisposedException)
                    {
                        /* Ignore */
                    }

                    cts = null;
                }
            }
        }

        // Helper methods

        private async Task ConnectWebSocketAsync()
        {
            if (!isReconnecting)
            {
                isReconnecting = true;
                try
                {
                    // The loop exits once the client reports connected; after a failed start it
                    // waits reconnectDelay, and a cancelled cts ends the loop because Task.Delay
                    // throws.
                    while (!SecureEntryWsClient.Instance.IsConnected)
                    {
                        try
                        {
                            await SecureEntryWsClient.Instance.StartAsync();
                        }
                        catch (Exception)
                        {
                            await Task.Delay(reconnectDelay, cts.Token);
                        }
                    }
                    Log.Debug("Secure entry system connected");
                }
                finally
                {
                    // Reset even when the wait is cancelled, so a later Connect or connection drop
                    // can start a new loop.
                    isReconnecting = false;
                }
            }
        }

        private void WsClient_ConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Repeated events that report the same state are ignored.
            if (e.IsConnected != isWsClientConnected)
            {
                isWsClientConnected = e.IsConnected;
                FireACSystemConnectionStateChanged(isWsClientConnected);

                if (isDesiredStateConnected && !isWsClientConnected)
                {
                    Log.Debug("Reconnecting web socket...");
                    ConnectWebSocketAsync().Track(Tracker.Instance, "Reconnect Web Socket");
                }
            }
        }
    }
}
