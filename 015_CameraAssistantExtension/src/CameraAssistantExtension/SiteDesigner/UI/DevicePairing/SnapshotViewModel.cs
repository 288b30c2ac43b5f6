/*
 * Fetches one live JPEG frame for a device and exposes it as an ImageSource, along with Loading
 * and SnapshotRetrieved flags. Setting Camera to a device that is not a speaker or microphone runs
 * InitVideoSource on a pool thread. That method finds the first enabled camera channel through the
 * shared Configuration API client, opens a JPEGLiveSource and starts a one-shot timeout. Whichever
 * comes first, a frame or the timeout, calls UpdateUI. UpdateUI switches to the dispatcher, stores
 * the result and tears down the source and timer. The static client is created by the first
 * instance constructed outside design mode and shared by all later ones.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.UI.Wpf;
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Live;
using Image = System.Drawing.Image;
using Resources = CameraAssistantExtension.Properties.Resources;
using Task = System.Threading.Tasks.Task;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    internal class SnapshotViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// Timeout in milliseconds used as the timer's due time.
        /// </summary>
        private static readonly int SnapshotRetrievalTimeout = 5000;
        /// <summary>
        /// Shared by every instance and created by the first runtime constructor call.
        /// </summary>
        private static ConfigApiClient client;
        private Timer timer;
        private ImageSource snapshot;
        private JPEGLiveSource source;
        private Device camera;
        private bool loading;
        private bool snapshotRetrieved;

        public SnapshotViewModel()
        {
            // In the XAML designer no server is available, so setup stops here.
            var isDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            if (isDesignMode)
            {
                return;
            }

            if (client == null)
            {
                // Setup mip sdk config api
                var address = EnvironmentManager.Instance.MasterSite.ServerId;
                // Host and port come from the master site's server URI.
                client = new ConfigApiClient
                {
                    ServerAddress = address.Uri.Host,
                    Serverport = address.Uri.Port,
                };
                client.Initialize();
            }
        }

        public ImageSource Snapshot
        {
            get
            {
                return this.snapshot;
            }

            set
            {
                this.SetProperty(ref this.snapshot, value);
            }
        }

        public Device Camera
        {
            get
            {
                return this.camera;
            }

            set
            {
                if (value != null)
                {
                    // A null value is ignored and the previous device stays.
                    this.SetProperty(ref this.camera, value);

                    // Speakers and microphones have no video, so no retrieval starts and Loading
                    // and Snapshot keep their previous values.
                    if (this.camera.DeviceType != DeviceType.Speaker && this.camera.DeviceType != DeviceType.Microphone)
                    {
                        // Loading is raised before the background work begins, so the UI shows
                        // progress at once.
                        this.Loading = true;
                        // Invoke inside Task to get new thread
                        Task.Run(() =>
                            this.InitVideoSource()).Track(
                            Tracker.Instance,
                            "Starting Snapshot Retrieval");
                    }
                }
            }
        }

        public bool Loading
        {
            get
            {
                return this.loading;
            }

            private set
            {
                this.SetProperty(ref this.loading, value);
            }
        }

        public bool SnapshotRetrieved
        {
            get => this.snapshotRetrieved;

            private set => this.SetProperty(ref this.snapshotRetrieved, value);
        }

        public void Dispose() => this.StopSnapshotRetrieving();

        private void InitVideoSource()
        {
            // Stops any earlier source and timer so a new camera replaces the previous fetch. This
            // also clears Loading, which the next line sets again.
            this.StopSnapshotRetrieving();
            this.Loading = true;
            var cameraItem = this.GetCameraItem(this.Camera);
            if (cameraItem != null)
            {
                // LiveModeStart is enabled before Init so the source begins delivering frames once
                // initialised.
                this.source = new JPEGLiveSource(cameraItem)
                {
                    LiveModeStart = true,
                };

                if (this.source != null)
                {
                    this.source.LiveContentEvent += new System.EventHandler(this.Source_LiveContentEvent);
                    this.source.Init();
                    // The timeout starts only after the source is initialised, so it bounds the
                    // wait for the first frame.
                    this.StartFetchSnapshotTimeout();
                }
            }
            else
            {
                // If no camera item is found, the fallback icon is shown and SnapshotRetrieved is
                // set to false.
                this.UpdateUI(false, Resources.Devices_32x32);
            }
        }

        private void Source_LiveContentEvent(object sender, System.EventArgs e)
        {
            try
            {
                if (e is LiveContentEventArgs args)
                {
                    if (args.LiveContent?.Content != null)
                    {
                        // The frame is decoded from its JPEG bytes and copied into a new Bitmap,
                        // because an image from Image.FromStream needs its stream kept open, and
                        // both are disposed here.
                        using (var stream = new MemoryStream(args.LiveContent.Content))
                        using (var image = Image.FromStream(stream))
                        {
                            this.UpdateUI(true, new Bitmap(image));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void StopSnapshotRetrieving()
        {
            if (this.source != null)
            {
                // Removing with a new delegate works because delegate equality compares target and
                // method.
                this.source.LiveContentEvent -= new System.EventHandler(this.Source_LiveContentEvent);
                this.source.Close();
                this.source = null;
            }

            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }

            this.Loading = false;
        }

        private void StartFetchSnapshotTimeout()
        {
            // A period of -1 makes the timer fire once, after the timeout.
            this.timer = new Timer(this.OnTimerElapsed, null, SnapshotRetrievalTimeout, -1);
        }

        /// <summary>
        /// On timeout the snapshot is cleared and SnapshotRetrieved is false.
        /// </summary>
        private void OnTimerElapsed(object state) => this.UpdateUI(false);

        private void UpdateUI(bool snapshotWasRetrieved, Bitmap snapshotImage = null)
        {
            try
            {
                // Without a WPF Application, no result is applied.
                if (Application.Current != null)
                {
                    // The current source is captured so the dispatched action can drop stale
                    // results. Example: a frame and the timeout both capture source S; the first
                    // action stops retrieval and sets source to null, so the second sees S
                    // differing from null and returns.
                    var currentSource = this.source;
                    Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (currentSource != this.source)
                        {
                            return;
                        }

                        this.SnapshotRetrieved = snapshotWasRetrieved;
                        // A null bitmap, as on timeout, gives a null Snapshot.
                        this.Snapshot = snapshotImage?.ToImageSource();
                        this.StopSnapshotRetrieving();
                    }));
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        [Localizable(false)]
        private Item GetCameraItem(Device device)
        {
            // Only devices whose UserData is a ConfigurationItem can be resolved; any other device
            // yields null.
            var deviceItem = device.UserData as ConfigurationItem;

            if (deviceItem != null)
            {
                var configItems = client.GetChildItems(deviceItem.Path);
                // Cameras sit under the device's child item of type CameraFolder.
                var cameraFolder = configItems?.FirstOrDefault(f => f.ItemType == "CameraFolder");

                if (cameraFolder != null)
                {
                    Item camera = null;

                    var cameraItems = client.GetChildItems(cameraFolder.Path);
                    if (cameraItems.Any())
                    {
                        // Only enabled items that have a Channel property are kept. They are
                        // ordered by the Channel value as a string, so "10" sorts before "2".
                        var cameraDevices = cameraItems.Where(d => d.EnableProperty.Enabled && d.Properties.FirstOrDefault(p => p.Key == "Channel") != null);
                        var sortedDevices = cameraDevices.OrderBy(d => d.Properties.FirstOrDefault(p => p.Key == "Channel").Value);

                        foreach (var cameraItem in sortedDevices)
                        {
                            // Each Id that parses as a Guid is looked up as a camera in the
                            // platform configuration, and the first one found is used.
                            var id = cameraItem.Properties.FirstOrDefault(p => p.Key == "Id")?.Value;
                            var parseOK = Guid.TryParse(id, out Guid itemId);

                            if (parseOK)
                            {
                                camera = VideoOS.Platform.Configuration.Instance.GetItem(itemId, Kind.Camera);
                                if (camera != null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Null when the folder has no items or no Id resolves to a camera.
                    return camera;
                }
            }

            return null;
        }
    }
}
