/*
 * Answers device discovery requests that arrive through a message server. It runs a network scan
 * and streams the found devices back in numbered batches. Each new request cancels the token
 * source of any run still going, then starts a scan limited to five minutes and linked to the
 * request's own token. Scan results arrive through an event and go into a queue. A send loop
 * drains that queue, drops devices whose name lacks the filter text, and sends a batch only when
 * it holds at least one device and more than a second has passed since the last send.
 */
using Telvonex.ApplicationTracking;
using Telvonex.DeviceDiscovery.Bonjour;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.DeviceDiscovery
{
    [Localizable(false)]
    public class DeviceDiscoveryServer : IDeviceDiscoveryServer
    {
        #region Fields
        /// <summary>
        /// Carries incoming requests out and responses and errors back; every reply is tied to its
        /// request by the cookie.
        /// </summary>
        private readonly SimpleMessageServer<DeviceDiscoveryData> simpleMessageServer;

        /// <summary>
        /// Upper bound on one discovery run; when it elapses, the linked token ends both the send
        /// loop and the scan.
        /// </summary>
        private readonly TimeSpan discoveryDuration = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Serves both as the longest wait for one queued device and as the minimum gap between two
        /// sent batches.
        /// </summary>
        private readonly TimeSpan batchSendInterval = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Recreated for each request with no practical capacity limit; scan events enqueue into it
        /// and the send loop dequeues from it.
        /// </summary>
        private DataQueue<DeviceInfo> deviceInfoQueue;
        /// <summary>
        /// Timeout source of the current run; cancelling it from a new request or from Dispose
        /// stops that run's send loop.
        /// </summary>
        private CancellationTokenSource cts;

        private bool disposedValue;
        #endregion

        public DeviceDiscoveryServer()
        {
            simpleMessageServer = new SimpleMessageServer<DeviceDiscoveryData>(OptimizerMessages.DeviceDiscovery);
            simpleMessageServer.OnMessageReceived += SimpleMessageServer_OnMessageReceived;
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the teardown only once; later calls see disposedValue and do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    simpleMessageServer.OnMessageReceived -= SimpleMessageServer_OnMessageReceived;
                    simpleMessageServer.Dispose();
                    cts?.Cancel();
                    cts?.Dispose();
                    deviceInfoQueue?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The new run is started without being awaited, and its task is passed to Track with a
        /// label, so the handler returns at once.
        /// </summary>
        private void SimpleMessageServer_OnMessageReceived(object sender, DataReceivedEventArgs<DeviceDiscoveryData> e)
        {
            Log.Debug($"Server: New device discovery request from {e.Source.ObjectId} " +
                $"(filter: '{e.Data.Parameters.FilterText}' cookie: {e.Cookie}).");

            cts?.Cancel();
            cts?.Dispose();
            HandleDiscoveryRequestAsync(e.Data.Parameters, e.Cookie, e.CancellationToken).Track(Tracker.Instance, "Handle discovery request");
        }

        private async Task HandleDiscoveryRequestAsync(DeviceDiscoveryParameters parameters, string cookie, CancellationToken ct)
        {
            DiscoverDevices discoverDevices = new DiscoverDevices();

            try
            {
                // Assigned to the field before the run starts, so a later request or Dispose can
                // cancel this run through it.
                cts = new CancellationTokenSource();
                // The linked token fires when either the request's token or this run's timeout is
                // cancelled.
                using (CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, cts.Token))
                {
                    cts.CancelAfter(discoveryDuration);
                    ct = linkedCts.Token;

                    deviceInfoQueue = new DataQueue<DeviceInfo>(int.MaxValue);

                    discoverDevices.OnDeviceInfo += DiscoverDevices_OnDeviceInfo;

                    // The scan is not awaited; it runs alongside the send loop and stops on the
                    // same linked token.
                    discoverDevices.GetDevicesAsync(ct).Track(Tracker.Instance, "Discovery devices");
                    // Returns only once the linked token is cancelled, either by leaving its loop
                    // or through an OperationCanceledException, which the first catch treats as
                    // normal completion.
                    await SendDeviceInfoAsync(cookie, parameters.FilterText, ct);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                // Any other failure is reported to the requester as an error under the same
                // cookie.
                Log.Error("An error occurred when handling a device discovery request", e);
                simpleMessageServer.SendError(e, cookie);
            }
            finally
            {
                // Detached on every way out, so this scan stops feeding the queue once the request
                // ends.
                discoverDevices.OnDeviceInfo -= DiscoverDevices_OnDeviceInfo;
                Log.Debug($"Server: Device discovery request completed (cookie: {cookie})");
            }
        }

        /// <summary>
        /// Turns one scan result into a serializable DeviceInfo and queues it. The device flag is
        /// true when either of the two API flags is set, while discovery support needs the basic
        /// flag alone. A missing address becomes a null string. ObjectDisposedException is ignored,
        /// which covers a result that arrives after the queue has been disposed.
        /// </summary>
        private void DiscoverDevices_OnDeviceInfo(object sender, DeviceInfoEventArgs e)
        {
            try
            {
                bool hasApiDiscoverySupport = e.Device.VapixApi.HasFlag(VapixApiType.BasicDevice);
                bool isVapixDevice = e.Device.VapixApi.HasFlag(VapixApiType.Device) ||
                    e.Device.VapixApi.HasFlag(VapixApiType.BasicDevice);

                DeviceInfo newDeviceInfo = new DeviceInfo(
                    e.Device.Id,
                    e.Device.NiceName,
                    e.Device.IpV4Address?.ToString(),
                    e.Device.IpV6Address?.ToString(),
                    e.Device.HttpPort,
                    e.Device.HttpsPort,
                    e.Device.SerialNumber,
                    e.Device.MacAddress,
                    e.Device.IpV4NetworkInterfaceAddress?.ToString(),
                    e.Device.IpV6NetworkInterfaceAddress?.ToString(),
                    isVapixDevice,
                    hasApiDiscoverySupport);

                deviceInfoQueue.Enqueue(newDeviceInfo);
            }
            catch (ObjectDisposedException) { }
            catch (Exception exc)
            {
                Log.Error("Failed to enqueue new device info. " + exc.Message);
            }
        }

        /// <summary>
        /// Each pass waits up to one second for a device. For example, devices arrive at 0.2 s and
        /// 0.7 s and then nothing more. At about 1.7 s the wait times out, the elapsed time is over
        /// one second and the batch is not empty, so part 0 goes out with both devices.
        /// </summary>
        private async Task SendDeviceInfoAsync(string cookie, string filterText, CancellationToken ct)
        {
            List<DeviceInfo> batch = new List<DeviceInfo>();

            Stopwatch stopwatch = Stopwatch.StartNew();

            // Sent with every response and increased by one after each send, so the parts are
            // numbered 0, 1, 2 and so on.
            int currentPartIndex = 0;
            while (!ct.IsCancellationRequested)
            {
                (bool isSuccess, DeviceInfo deviceInfo) = await deviceInfoQueue.TryDequeueAsync(batchSendInterval, ct);

                if (isSuccess)
                {
                    if (IsMatch(deviceInfo, filterText))
                    {
                        batch.Add(deviceInfo);
                    }
                }

                if (batch.Any() && stopwatch.Elapsed > batchSendInterval)
                {
                    simpleMessageServer.SendResponse(
                        new DeviceDiscoveryData(null, new DeviceDiscoveryResponse(batch)),
                        cookie,
                        currentPartIndex++);

                    // Restarting the stopwatch and clearing the batch together begin the next
                    // one-second window with an empty batch.
                    stopwatch.Restart();
                    batch.Clear();
                }
            }
        }

        /// <summary>
        /// An empty or whitespace filter accepts every device. Otherwise the name must contain the
        /// filter text in any case, so the filter 'cam' matches 'Lobby CAMERA'.
        /// </summary>
        private bool IsMatch(DeviceInfo deviceInfo, string filterText)
        {
            if (string.IsNullOrWhiteSpace(filterText))
            {
                return true;
            }
            else
            {
                return deviceInfo.NiceName.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}
