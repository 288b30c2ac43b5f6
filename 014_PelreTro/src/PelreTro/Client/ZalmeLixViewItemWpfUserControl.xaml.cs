/*
 * Runs the setup and user actions of a WPF view item that shows a dewarped camera image. It
 * restores the stored view position, chooses how the dewarp transform is built for the selected
 * camera, and wires up joystick, driver-command, timer and admin-message input. InitAsync runs
 * InitLotsOfStuff on a worker thread, which takes one of four paths: custom transform, Fasett
 * check, stitching or regular dewarp. Both transform-building paths end in InitTransform, which
 * queues the timer, overlay, listeners and joystick on the dispatcher. Work that touches the UI
 * goes through the Dispatcher, and many steps first check the closed flag. Toolbar messages from
 * the platform are routed to the snapshot, clipboard, bookmark and manual-recording handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Joystick;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using PelreTro.Client.Data;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;
using VideoOS.Platform.SDK.Proxy.RecorderServices;
using VideoOS.Platform.UI;

namespace PelreTro.Client
{
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        /// <summary>
        /// Resolves this view item's dewarp position string. It looks first in the process-wide
        /// VideoDewarpDefinition.DewarpPosition cache, keyed by the item identifier, and otherwise
        /// in the server settings from FollowServerSettingsService. A new identifier is seeded into
        /// those settings from the item's own Position. Nothing happens unless the application is
        /// logged on and the identifier is non-null.
        /// </summary>
        private void SetupDewarpPosition()
        {
            if (EnvironmentManager.Instance.ApplicationLoggedOn)
            {
                followServerSettingsService = new FollowServerSettingsService();
                if (_viewItemManager.Identifier != null)
                {
                    // An empty identifier is replaced with a new Guid, so the item gets its own
                    // key in both the cache and the server settings; a null identifier skips the
                    // whole lookup.
                    if (_viewItemManager.Identifier.Equals(""))
                    {
                        _viewItemManager.Identifier = Guid.NewGuid().ToString();
                        Log.Info("Created indentifier");
                    }

                    var serverSettings = followServerSettingsService.Load();
                    // Loaded settings may have no Position map; an empty one lets the ContainsKey
                    // and Add calls below run.
                    if (serverSettings.Position == null)
                    {
                        serverSettings.Position = new Dictionary<string, string>();
                    }

                    // The in-memory cache wins, so for an identifier already resolved in this
                    // process the server settings are loaded but not consulted.
                    if (VideoDewarpDefinition.DewarpPosition.ContainsKey(_viewItemManager.Identifier))
                    {
                        dewarpPosition = VideoDewarpDefinition.DewarpPosition[_viewItemManager.Identifier];
                        Log.Info(string.Format("Found stored position: {0}, n:{1}",
                            dewarpPosition, VideoDewarpDefinition.DewarpPosition.Count));
                    }
                    else
                    {
                        // Only a first-seen identifier is written back, so an existing server
                        // entry is never overwritten here and Save runs at most once per call.
                        if (!serverSettings.Position.ContainsKey(_viewItemManager.Identifier))
                        {
                            serverSettings.Position.Add(_viewItemManager.Identifier, _viewItemManager.Position);
                            followServerSettingsService.Save(serverSettings);
                        }

                        dewarpPosition = serverSettings.Position[_viewItemManager.Identifier];
                        // Dictionary.Add throws on a duplicate key; this branch runs only when the
                        // cache check above found no such key.
                        VideoDewarpDefinition.DewarpPosition.Add(_viewItemManager.Identifier, dewarpPosition);
                        Log.Info("Added new position: " + dewarpPosition);
                        // Positions longer than 1024 characters are reported with only the first
                        // 1024 characters attached (Remove drops the rest), but the full value is
                        // still used.
                        if (dewarpPosition.Length > 1024)
                        {
                            Tracker.Instance.TrackError("Corrupt dewarp position", null, dewarpPosition.Remove(1024));
                        }
                    }

                    // When the home marker is found at an index above zero, the item is flagged as
                    // having a home position. The item's own Position is replaced only if it lacks
                    // the marker, so an item-level home position is kept.
                    if (dewarpPosition.IndexOf(homePosition) > 0)
                    {
                        isHomePositionSet = true;
                        if (_viewItemManager.Position.IndexOf(homePosition) < 0)
                        {
                            _viewItemManager.Position = dewarpPosition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts joystick handling against the main window and subscribes OnJoystickMove; it is
        /// called from the deferred dispatcher block in InitTransform. The sensitivity event is
        /// tracked only if a device is attached at that moment.
        /// </summary>
        private void InitiateJoystick()
        {
            TelvonexJoystick.JoystickStart(Application.Current.MainWindow);
            TelvonexJoystick.JoystickMove += new EventHandler<JoystickEventArgs>(OnJoystickMove);

            if (TelvonexJoystick.IsDeviceAttached())
            {
                Tracker.Instance.TrackEvent("Joystick Attached", "Joystick sensitivity",
                    DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity.ToString());
            }
        }

        /// <summary>
        /// Creates and starts the driver command service and registers this control as a sender
        /// through its ISendDriverCommands implementation. Any exception is tracked and swallowed,
        /// which can leave driverCommandService assigned but not started or registered.
        /// </summary>
        private void InitiateDriverCommand()
        {
            try
            {
                driverCommandService = new DriverCommandService();
                driverCommandService.Start();
                driverCommandService.AddSender(this);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception at driverCommandService creation.");
            }
        }

        /// <summary>
        /// Moves the heavy setup onto a thread-pool thread, so InitLotsOfStuff must marshal UI work
        /// through Dispatcher.Invoke or TryInvokeOnUiThread.
        /// </summary>
        private async Task InitAsync()
        {
            await Task.Run(InitLotsOfStuff);
        }

        /// <summary>
        /// Snapshot and camera services are created first, because the camera branch below and the
        /// Zipstream check at the end both read cameraService.
        /// </summary>
        private void InitLotsOfStuff()
        {
            previousFocus = false;
            WarnIfOldSmartClient();
            CreateSnapshotService();

            textOverlay = new PelreTro.Utility.TextOverlay();

            CreateCameraService();

            // SelectedCamera is set to empty when the camera model does not include source dewarping or
            // the user is not logged in.
            if (_viewItemManager.SelectedCamera == null)
            {
                if (ClientControl.Instance.WorkSpaceState == WorkSpaceState.Setup) // Only pick camera in setup mode
                {
                    var pressedOK = false;
                    // The picker must run on the UI thread. Dispatcher.Invoke blocks this worker
                    // until the dialog closes, and the lambda copies the result out through
                    // pressedOK.
                    Dispatcher.Invoke(new Action(() => pressedOK = ShowSelectCameraDialog()));
                    if (pressedOK && _viewItemManager.SelectedCamera != null)
                    {
                        CheckIfFasettIsSupported();
                    }
                }
                // else let user press button in view item

            }
            else
            {
                // Properties must be populated before ReadFPSAndResolution and
                // InitResolutionService, which read framerate, resolution and stitching state from
                // cameraService.
                cameraService.PopulateCameraProperties(_viewItemManager.SelectedCamera);
                ReadFPSAndResolution();
                InitResolutionService();

                // Transformation settings are loaded from variable, which is loaded from item and saved during item save
                // and restored on init.
                // The order is:
                // 1. custom transform
                // 2. edge-stitching (Fisheye, Double, Quad)
                // 3. regular dewarp

                if (!string.IsNullOrEmpty(_viewItemManager.CustomTransform))
                {
                    // The stored string refills _transforms before InitCustomTransform(true)
                    // enumerates it to pick the stitching data.
                    _transforms.SetTransformString(_viewItemManager.CustomTransform);
                    InitCustomTransform(true);
                }
                else if (cameraService.IsFasettCamera())
                {
                    // Check if Fasett is enabled
                    CheckIfFasettIsSupported();
                }
                else if (cameraService.IsStitching())
                {
                    // Passing false skips the _transforms lookup, so no stitching data is loaded
                    // into the transform.
                    InitCustomTransform(false);
                }
                else
                {
                    InitDewarp();
                }
            }

            // DevicesWithDynamicFpsEnabled is a shared comma-separated string, so each model is
            // warned about once per process; Contains is a substring test on that string. Example:
            // after models A and B it holds "A, B, " and the trimmed warning lists "A, B".
            if (cameraService.ZipstreamDynamicFPS && !VideoDewarpDefinition.DevicesWithDynamicFpsEnabled.Contains(cameraService.ModelName))
            {
                VideoDewarpDefinition.DevicesWithDynamicFpsEnabled += cameraService.ModelName + ", ";
                var txt = string.Format(Resources.WarnAboutZipStreamFPSModeDynamic,
                    VideoDewarpDefinition.DevicesWithDynamicFpsEnabled.TrimEnd(' ').TrimEnd(','));
                MessageHandler.ShowMessage(new Guid("5a697b4a-ed2f-4131-95a0-31c8143e2ac5"),
                    VideoOS.Platform.Messaging.SmartClientMessageDataType.Warning, txt);

            }

            // Set up message receivers for Admin setting messages
            _messageRegistrationObjects.Add(EnvironmentManager.Instance.RegisterReceiver(
                    SetViewItemBackgroundMessageReceiver,
                    new VideoOS.Platform.Messaging.MessageIdFilter(VideoDewarpDefinition.SetViewItemBackgroundMessage)));
        }

        /// <summary>
        /// Only a non-wall Panorama or a Quad view raises the field of view to 360. Stitching or a
        /// custom transform takes precedence and keeps 180, as do Normal views and every other
        /// case. Example: a ceiling-mounted camera in Panorama gives 360, while the same camera
        /// wall-mounted gives 180.
        /// </summary>
        private void InitResolutionService()
        {
            var fieldOfView = 180;
            if (cameraService.IsStitching() || !string.IsNullOrEmpty(_viewItemManager.CustomTransform))
            {
                fieldOfView = 180;
            }
            else if ((_viewItemManager.CameraView == ViewTypeDescription.AsString(ViewType.Normal)) ||
                (_viewItemManager.CameraView == ViewTypeDescription.AsString(ViewType.NormalOverview)))
            {
                fieldOfView = 180;
            }
            else if ((_viewItemManager.CameraView == ViewTypeDescription.AsString(ViewType.Panorama) &&
                !_viewItemManager.CameraMount.Equals(CameraMountDescription.AsString(DeviceMount.Wall))) ||
                (_viewItemManager.CameraView == ViewTypeDescription.AsString(ViewType.Quad)))
            {
                fieldOfView = 360;
            }

            resolutionService.FieldOfViewMax = fieldOfView;

            // Dynamic resolution is disabled when the server decides it to avoid unaligned FPS
            resolutionService.DynamicResolutionEnabled = DewarpSettingsManager.PrivateStore.Options.DynamicResolution;

            // The last argument is the negation of IsStitching, so it is false for stitching
            // cameras.
            resolutionService.Init(cameraService.Resolution, cameraService.SupportedResolutions,
                !cameraService.IsStitching());

            // The canvas size is truncated to whole pixels; for example 640.7 by 480.2 becomes
            // 640x480.
            resolutionService.ViewResolution = new System.Drawing.Size((int)canvasMain.ActualWidth,
                (int)canvasMain.ActualHeight);
        }

        /// <summary>
        /// Sends the "reset" position command to the transform and saves the result, passing
        /// isHomePositionSet through. It then leaves edit mode by restoring the menu text, hiding
        /// Reset and turning off quad/panorama editing.
        /// </summary>
        private void MenuViewTypeResetView_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Reset to default clicked");
                transform.SetDewarpPosition("reset");
                SaveDewarpPosition(true, isHomePositionSet);
                MenuViewType_EditView.Text = Resources.ViewEdit;
                MenuViewType_ResetView.Visible = false;
                transform.EditQuadPanoramaViewTypes(false);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Unhandled Exception in MenuViewTypeResetView_Click");
            }
        }

        /// <summary>
        /// Toggles edit mode based on the menu item's current text, so entering edit mode depends
        /// on that text equalling Resources.ViewEdit exactly.
        /// </summary>
        private void MenuViewTypeEditView_Click(object sender, EventArgs e)
        {
            try
            {
                if (MenuViewType_EditView.Text.Equals(Resources.ViewEdit))
                {
                    Tracker.Instance.TrackEvent("Edit view clicked");
                    MenuViewType_EditView.Text = Resources.ViewExitEdit;
                    MenuViewType_ResetView.Visible = true;
                    transform?.EditQuadPanoramaViewTypes(true);
                }
                else
                {
                    MenuViewType_EditView.Text = Resources.ViewEdit;
                    MenuViewType_ResetView.Visible = false;
                    transform?.EditQuadPanoramaViewTypes(false);
                }
            }
            catch (Exception ex)
            {
                // Gathering diagnostic data has its own try, so a failure while reading the view
                // state is recorded under "Crash" instead of losing the original exception report.
                var data = new Dictionary<string, string>();
                try
                {
                    data.Add("Camera view", _viewItemManager?.CameraView);
                    data.Add("Old position", _viewItemManager?.Position);
                    data.Add("New position", transform?.GetPosition());
                }
                catch (Exception exception)
                {
                    data.Add("Crash", exception.Message);
                }
                Tracker.Instance.TrackException(ex, "Unhandled Exception in MenuViewTypeEditView_Click", data);
            }
        }

        private void HorizonCalibrationResetEvent(object sender, EventArgs e)
        {
            transform.ResetHorizonCalibration();
        }

        /// <summary>
        /// Turns calibration tilt into simulated WASD key presses: positive pitch sends W, negative
        /// sends S, negative roll sends A and positive roll sends D. A zero axis sends nothing, and
        /// both axes can fire in one call. Example: pitch 2 with roll -1 sends W then A.
        /// </summary>
        private void CalibrationEventHandler(object sender, Forms.CalibrationArgs e)
        {
            if (e.Pitch > 0) TrySetTransformKeyDown((char)System.Windows.Forms.Keys.W);
            if (e.Pitch < 0) TrySetTransformKeyDown((char)System.Windows.Forms.Keys.S);
            if (e.Roll < 0) TrySetTransformKeyDown((char)System.Windows.Forms.Keys.A);
            if (e.Roll > 0) TrySetTransformKeyDown((char)System.Windows.Forms.Keys.D);
        }

        private void ShowErrorDialog(string errorMsg)
        {
            var pd = new InfoDisplay(errorMsg);
            pd.ShowDialog();
        }

        /// <summary>
        /// Shared tail of both transform paths. It shows a stored thumbnail if enabled, builds the
        /// popup menu, applies joystick sensitivity, starts fetching and creates the manual record
        /// service, then defers the timer and listeners to the dispatcher. In Setup mode a found
        /// thumbnail is not shown; the model and resolution text is displayed instead.
        /// </summary>
        private void InitTransform()
        {
            if (useInitSnapshot && snapshotService != null)
            {
                try
                {
                    // Looked up with both the camera object id and this item's identifier;
                    // ShowSelectCameraDialog instead passes an empty identifier and true.
                    var image = snapshotService.GetThumbnail(
                        _viewItemManager.SelectedCamera.FQID.ObjectId.ToString(),
                        _viewItemManager.Identifier, false, homePosition);
                    if (image != null)
                    {
                        if (ClientControl.Instance.WorkSpaceState == WorkSpaceState.Setup)
                        {
                            ShowSetupText();
                        }
                        else
                        {
                            UpdatePictureBoxImage(image);
                        }
                    }
                    else
                    {
                        Log.Debug("No snapshot found");
                    }
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackException(e, "Unhandled Exception when loading snapshot");
                }
            }

            CreatePopUpMenu();
            transform?.SetJoystickSensitivity(DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity);
            myCurrentJoystickSensitivity = DewarpSettingsManager.PrivateStore.Options.JoystickSensitivity;

            StartFetchThreadIfNotClosed();


            // StartManualRecord and StopManualRecord later call this service from the thread pool,
            // so it must exist before any recording message arrives.
            manualRecordService = new ManualRecordService(_viewItemManager.SelectedCamera);

            // Defer setting up the timer etc to reduce the loading time
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The block runs later on the dispatcher, so the item may have closed meanwhile;
                // returning early avoids starting the timer and subscribing listeners on a closing
                // control.
                if (closed)
                {
                    Log.Debug("Skipping deferred init, the view item is closing.");
                    return;
                }
                SetupTextOverlay();
                // Tried WPF Timer it gave low interval
                // so moved back to WinForm Timer that gave expected results
                timer.Interval = TimerInterval;
                timer.Tick += timer_Tick;
                timer.Start();

                SetUpApplicationEventListeners();
                InitiateJoystick();
            }));
        }

        /// <summary>
        /// Starts the asynchronous text-overlay exclusion only when the client is online and the
        /// window is a live workspace. The call receives closeCancellation's token, and its task is
        /// tracked rather than awaited. Failures while starting it are reported as a tracked event
        /// instead of being thrown.
        /// </summary>
        private void SetupTextOverlay()
        {
            if (closed)
            {
                return;
            }

            try
            {
                if (!EnvironmentManager.Instance.SmartClientInOfflineMode &&
                     WindowHelper.IsLiveWorkSpace(currentWindowItem))
                {
                    TextOverlay.SetupTextOverlayExcludeAsync(_viewItemManager.SelectedCamera.FQID, closeCancellation.Token).Track(Tracker.Instance, "Setup Text Overlay Exclude");   // 0.5s but in another thread
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackEvent("Setup Text Overlay Exclude Failed!","Error", e.Message);
            }
        }

        /// <summary>
        /// Computes the per-frame duration in 100 ns ticks; a framerate of zero or less leaves
        /// myAvgTimePerFrame unchanged. Example: 25 fps gives 10,000,000 / 25 = 400,000 ticks (40
        /// ms), and 30 fps truncates to 333,333.
        /// </summary>
        private void ReadFPSAndResolution()
        {
            myFrameRate = cameraService.Framerate;
            if (myFrameRate > 0)
            {
                myAvgTimePerFrame = (long)(TimeSpan.TicksPerSecond / cameraService.Framerate);
                Log.Info("Framerate:{0}", myFrameRate);
            }
        }

        // Normal Dewarp, Wall Panorama
        private void InitDewarp()
        {
            // Transform(false) is the regular dewarp mode, in contrast to Transform(true) in
            // InitCustomTransform. The stream handlers are attached first so that stream info and
            // reset notifications reach this control.
            transform = new Transformer.Transform(false);
            transform.OnStreamInfoHandler += OnStreamInfo;
            transform.OnBeginStreamResetHandler += OnBeginStreamReset;
            transform.OnEndStreamResetHandler += OnEndStreamReset;

            // The model name from the camera service is preferred, with the one stored on the view
            // item as a fallback; an empty result sets no model.
            var model = cameraService.ModelName;
            if (string.IsNullOrEmpty(model))
            {
                model = _viewItemManager.CameraModel;
            }
            if (!string.IsNullOrEmpty(model))
            {
                transform?.SetCameraModel(model);
            }

            // showMountDialog is cleared only if the UI thread actually ran the dialog, so a
            // closed item or a timed-out dispatch leaves it set for the next init.
            if (showMountDialog && TryInvokeOnUiThread(() => ShowSelectMountDialog(true)))
            {
                showMountDialog = false;
            }

            InitTransform();
        }

        private void SaveCustomTransform()
        {
            // Writes the current transform string to the view item on the UI thread; on a closed
            // item the write is skipped.
            TryInvokeOnUiThread(() => _viewItemManager.CustomTransform = _transforms.GetTransformString());
        }

        // Returns false when called on the UI thread after the view item has been closed or the UI has been destroyed.
        private bool TryInvokeOnUiThread(Action action)
        {
            // On the UI thread the action runs inline; otherwise it is dispatched synchronously at
            // Send priority with a five-second limit. A TimeoutException is tracked and a
            // TaskCanceledException is absorbed; both return false. Exceptions thrown by the
            // action itself are not caught here.
            if (closed) return false;

            if (Dispatcher.CheckAccess())
            {
                action();
                return true;
            }

            try
            {
                Dispatcher.Invoke(
                    action,
                    System.Windows.Threading.DispatcherPriority.Send,
                    CancellationToken.None,
                    TimeSpan.FromMilliseconds(5000));
                return true;

            }
            catch (TimeoutException)
            {
                Tracker.Instance.TrackError("UI Thread Invoke Error", null, "Timed out dispatching work to the UI thread");
                return false;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }

        // Stitching (Fisheye, Double, Quad), if clientSideStitching = false then use the existing Quad view type properties.
        // If clientSideStitching = true then client side Fisheye, Double, Quad and Panorama.
        private void InitCustomTransform(bool clientSideStitching)
        {
            // Transform(true) selects the custom-transform mode. Wide mode comes from the view
            // item and is mirrored in the Fasett wide menu check.
            transform = new Transformer.Transform(true);
            transform.OnStreamInfoHandler += OnStreamInfo;
            transform.OnBeginStreamResetHandler += OnBeginStreamReset;
            transform.OnEndStreamResetHandler += OnEndStreamReset;

            transform.SetWideMode(_viewItemManager.WideView);
            MenuViewTypeFasettWide.Checked = _viewItemManager.WideView;

            if (cameraService.ModelName != "")
            {
                transform?.SetCameraModel(cameraService.ModelName);
            }

            if (clientSideStitching)
            {
                byte[] byteArray = null;
                // Each entry whose key equals SelectedTransform is decoded. An empty
                // SelectedTransform matches every entry, so the last one enumerated wins. If
                // nothing matches, byteArray stays null and SetTransform clears edge stitching. An
                // invalid Base64 string in Item1 makes FromBase64String throw.
                foreach (KeyValuePair<string, Tuple<string, string>> transf in _transforms)
                {
                    if (transf.Key == _viewItemManager.SelectedTransform || _viewItemManager.SelectedTransform == "")
                    {
                        byteArray = Convert.FromBase64String(transf.Value.Item1);
                    }
                }
                SetTransform(byteArray);
            }

            InitTransform();
        }

        // Sets the selected calibrated stitching transform in the dewarp library.
        // Set byteArray to null to disable edge stitching.
        private void SetTransform(byte[] byteArray)
        {
            // The managed bytes are copied into a block from AllocHGlobal, which is passed as a
            // pointer plus a length, because SetTransformData takes an IntPtr rather than an
            // array.
            if (byteArray != null)
            {
                var ptr = Marshal.AllocHGlobal(byteArray.Length);
                Marshal.Copy(byteArray, 0, ptr, byteArray.Length);
                var size = byteArray.Length;

                transform?.SetTransformData(ptr, size);
            }
            else
            {
                // A zero pointer with size 0 is how stitching data is cleared.
                transform?.SetTransformData(IntPtr.Zero, 0);
            }
        }

        /// <summary>
        /// The item's FQID object id string is parsed as an index into the layout's children to
        /// find this item's own entry. A non-numeric id throws and is tracked; an index past the
        /// end is logged and ignored. Each recognised MessageType maps to one action and other
        /// types do nothing. Every path returns null.
        /// </summary>
        private object SetViewItemBackgroundMessageReceiver(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID sender, VideoOS.Platform.FQID related)
        {
            try
            {
                var childrenList = WindowInformation.ViewAndLayoutItem.GetChildren();
                var iChildIndex = int.Parse(_viewItemManager.FQID.ObjectIdString);
                // Example: with three children, ids 0 to 2 pass this check and 3 is rejected.
                if (int.Parse(_viewItemManager.FQID.ObjectIdString) >= childrenList.Count)
                {
                    Log.Error($"Index out of range, index={iChildIndex} collection:{childrenList.Count}");
                    return null;
                }

                var viewItem = childrenList[iChildIndex];
                if (message?.Data is MessageData data && viewItem != null)
                {
                    // pass if correct instanceid (or receiving all by empty source viewItem) and if correct window
                    if ((data.ViewItemInstanceFQID == null || data.ViewItemInstanceFQID.Equals(viewItem.FQID)) && (data.WindowFQID == null || data.WindowFQID.Equals(WindowInformation.Window.FQID)))
                    {
                        if (data.MessageType == VideoDewarpDefinition.MessageType.ConfigureDewarper)
                        {
                            ShowConfigMenu();
                        }
                        else if (data.MessageType == VideoDewarpDefinition.MessageType.TakeSnapshot)
                        {
                            TakeSnapshot();
                        }
                        else if (data.MessageType == VideoDewarpDefinition.MessageType.CopyToClipboard)
                        {
                            CopyToClipBoard();
                        }
                        else if (data.MessageType == VideoDewarpDefinition.MessageType.AddBookmark)
                        {
                            CreateBookmark();
                        }
                        else if (data.MessageType == VideoDewarpDefinition.MessageType.StartManualRecording)
                        {
                            StartManualRecord(data);
                        }
                        else if (data.MessageType == VideoDewarpDefinition.MessageType.StopManualRecording)
                        {
                            StopManualRecord(data);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "Unhandled Exception in SetViewItemBackgroundMessageReceiver");
            }

            return null;
        }

        /// <summary>
        /// The button is switched to its stop state before recording starts, so the toolbar shows
        /// the request at once. The start runs on the thread pool and OnStartManualRecordCompleted
        /// continues on the captured synchronization context; FromCurrentSynchronizationContext
        /// throws if the calling thread has none.
        /// </summary>
        private void StartManualRecord(MessageData messageData)
        {
            recordingButton = messageData.viewItemToolbarPluginInstance;
            SetRecordingButtonState(true);
            Task.Run(() => manualRecordService.StartManualRecord())
                .ContinueWith(OnStartManualRecordCompleted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Mirrors StartManualRecord, but switches the button back first and has no completion
        /// handler; the task is only tracked.
        /// </summary>
        private void StopManualRecord(MessageData messageData)
        {
            recordingButton = messageData.viewItemToolbarPluginInstance;
            SetRecordingButtonState(false);
            Task.Run(() => manualRecordService.StopManualRecord()).Track(Tracker.Instance, "Stop manual record");
        }

        /// <summary>
        /// true means recording is active: the button then offers Stop with the on image, otherwise
        /// Start with the off image. A null recordingButton makes both branches do nothing.
        /// </summary>
        private void SetRecordingButtonState(bool enable)
        {
            if (enable)
            {
                recordingButton?.SetState(VideoDewarpDefinition.MessageType.StopManualRecording,
                    ToolbarButtons.RecImageOn, Resources.StopManualRecording);
            }
            else
            {
                recordingButton?.SetState(VideoDewarpDefinition.MessageType.StartManualRecording,
                    ToolbarButtons.RecImageOff, Resources.StartManualRecording);
            }
        }

        /// <summary>
        /// Removes every invalid file-name character one at a time, so the camera name cannot break
        /// the path. Example: "Cam/1:North" becomes "Cam1North".
        /// </summary>
        private static string CleanFileName(string fileName) => Path.GetInvalidFileNameChars().Aggregate(fileName, (current, c) => current.Replace(c.ToString(), string.Empty));

        /// <summary>
        /// The file name joins the camera name, a timestamp in year-day-month then
        /// hour-minute-second order, and the current millisecond, which separates snapshots taken
        /// in the same second. A null image is skipped without notice; a failure shows a dialog and
        /// is tracked.
        /// </summary>
        private void TakeSnapshot()
        {
            Tracker.Instance.TrackEvent("Snapshot Clicked");
            var datestr = DateTime.Now.ToString("yyyy-dd-MM - HH-mm-ss");

            var name = CleanFileName(_viewItemManager.SelectedCamera.Name + " " + datestr + "." + DateTime.Now.Millisecond + ".png");
            try
            {
                var image = GetCurrentImage(false);
                if (image != null)
                {
                    snapshotService.SaveSnapshot(image, DewarpSettingsManager.PrivateStore.Options.SnapshotPath, name);
                }
            }
            catch (Exception ex)
            {
                InfoDisplay pd = new InfoDisplay(string.Format(Resources.CouldNotSaveSnapshot, name, ex.Message));
                pd.ShowDialog();
                Tracker.Instance.TrackError("Could not save snapshot", ex);
            }
        }

        /// <summary>
        /// Unlike TakeSnapshot, a null image here counts as a failure and is reported to the user.
        /// </summary>
        private void CopyToClipBoard()
        {
            Tracker.Instance.TrackEvent("Copy to Clipboard Clicked");
            try
            {
                var image = GetCurrentImage(false);
                if (image != null)
                {
                    System.Windows.Forms.Clipboard.SetImage(image);
                }
                else
                {
                    Log.Error("Could not retrieve an image to copy to clipboard.");
                    var pd = new InfoDisplay(Resources.CopyImageFailure);
                    pd.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                InfoDisplay pd = new InfoDisplay(Resources.CopyImageFailure + "\n" + ex.Message);
                pd.ShowDialog();
                Tracker.Instance.TrackError("Could not copy image to Clipboard", ex);
            }
        }

        /// <summary>
        /// Creates a quick bookmark and shows progress in a dialog over this control. Live view
        /// uses the local clock; playback (no live source) uses _currentTimeInformation, and fails
        /// at once without it. The bookmark runs from 10 s before to 30 s after that time, so a
        /// reference T gives start T-10 s and end T+30 s.
        /// </summary>
        private void CreateBookmark()
        {
            Tracker.Instance.TrackEvent("Add bookmark clicked");
            progressDisplay = new ProgressDisplay(Resources.BookmarkSave);
            try
            {
                // Centres the dialog on the control's top-left screen point plus half the leftover
                // width and height. Example: a control 800 wide at screen x 100 with a 300-wide
                // dialog gives x = 100 + 250 = 350.
                var location = new System.Drawing.Point((int)(PointToScreen(new Point(0, 0)).X + (ActualWidth - progressDisplay.Width) / 2),
                        (int)(PointToScreen(new Point(0, 0)).Y + (ActualHeight - progressDisplay.Height) / 2));
                progressDisplay.WindowLocation = location;
                progressDisplay.Show();

                var currentTime = DateTime.Now;

                // Use current time in playback-mode, local time in normal mode
                if (_bitmapLiveSource == null)
                {
                    if (_currentTimeInformation != null)
                        currentTime = _currentTimeInformation.CurrentTime;
                    else
                    {
                        progressDisplay.Close(Resources.BookmarkSaveFailure);
                        return;
                    }
                }

                // Disabled id and headline since this is so dependent on the implementation in a user environment
                if (VideoOS.Platform.Data.BookmarkService.Instance.BookmarkCreate(_viewItemManager.SelectedCamera.FQID, currentTime.AddSeconds(-10), currentTime.AddSeconds(0), currentTime.AddSeconds(+30), null, Resources.BookmarkQuick, Resources.BookmarkWindowsDescription) != null)
                {

                    // Only in playback is the timeline asked to refresh, so the new bookmark
                    // appears there.
                    if (_bitmapLiveSource == null)
                    {
                        EnvironmentManager.Instance.SendMessage(
                            new VideoOS.Platform.Messaging.Message("SmartClient.RefreshTimelineRequest", _viewItemManager.SelectedCamera.FQID));
                    }

                    progressDisplay.Close(Resources.BookmarkSaved, true, 1000);
                }
                else
                {
                    progressDisplay.Close(Resources.BookmarkSaveFailure);
                }
            }
            catch (Exception e)
            {
                // This one HResult is shown as a permission failure without tracking; any other
                // exception is shown with its message and tracked.
                if (e.HResult == -2146233088)
                {
                    progressDisplay.Close(Resources.BookmarkSaveFailure + "\n" + Resources.BookmarkNotAuthorized);
                }
                else
                {
                    progressDisplay.Close(Resources.BookmarkSaveFailure + "\n" + e.Message);
                    Tracker.Instance.TrackError(Resources.BookmarkSaveFailure, e);
                }
            }
        }

        /// <summary>
        /// Called from another thread, it re-queues itself with BeginInvoke, so callers do not wait
        /// for the image to be set.
        /// </summary>
        private void UpdatePictureBoxImage(System.Drawing.Bitmap image)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(
                    new UpdatePictureBoxImageDelegate(UpdatePictureBoxImage), image);
                return;
            }
            imageMain.Source = BitmapToImageSource(image);
        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF image by saving it as BMP into memory. OnLoad caching
        /// reads the whole stream during EndInit, so the stream can be disposed when the using
        /// block ends. Freeze then makes the image usable from any thread.
        /// </summary>
        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                memory.Position = 0;
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        /// <summary>
        /// The text is the model name plus, when both dimensions are positive, the source
        /// resolution formatted through Resources.SourceStream.
        /// </summary>
        private void ShowSetupText()
        {
            string sourceResolutionInfo = string.Format(cameraService.ModelName);
            if (cameraService.Resolution.Width > 0 && cameraService.Resolution.Height > 0)
            {
                sourceResolutionInfo += string.Format("\n" + Resources.SourceStream, cameraService.Resolution.Width, cameraService.Resolution.Height);
            }
            ShowText(Resources.DewarpNiceName, sourceResolutionInfo);
        }

        private void ShowCameraDisconnectedText()
        {
            string text = string.Format(cameraService.ModelName);
            text += string.Format("\n" + Resources.DewarpCameraDisconnected);
            ShowText(Resources.DewarpNiceName, text);
        }

        // Displays the VideoOS Item picker dialog
        private Item GetItemPicker()
        {
            // Centres the picker on this control. The centre point is converted to WPF units and
            // offset by half the 500x600 window (250, 300), then clamped at zero so the window
            // never starts past the left or top edge.
            var position = PointToScreen(new Point(ActualWidth / 2, ActualHeight / 2));
            var size = Converter.PixelsToWpfUnits(position.X, position.Y);
            var ip = new Telvonex.OptimizerCommon.UI.Util.ItemPickerHelper
            {
                FilterKinds = new List<Guid>() { Kind.Camera },
                AutoAcceptOnSingleSelection = true,
                Title = Resources.SelectCamera,
                Header = Resources.SelectCamera,
                Width = 500,
                Height = 600,
                WindowsStartupLocation = WindowStartupLocation.Manual,
                Top = (size.Height - 300) > 0 ? (size.Height - 300) : 0,
                Left = (size.Width - 250) > 0 ? size.Width - 250 : 0,
                WindowIcon = new BitmapImage(new Uri("pack://application:,,,/PelreTro;component/Resources/CameraDark_16x16.png"))
            };

            return ip.GetItem();
        }

        // camera selection in Setup Mode (Edit layout mode)
        private bool ShowSelectCameraDialog()
        {
            // Set before the picker opens, even if it is cancelled, so the next InitDewarp offers
            // the mount dialog.
            showMountDialog = true;

            var item = GetItemPicker();
            if (item != null)
            {
                // Clear saved transform data to use values from camera
                _viewItemManager.CustomTransform = "";
                // Cleared together with the custom transform, so nothing from the previous
                // camera's view carries over to the new one.
                dewarpPosition = "";
                _viewItemManager.SelectedCamera = item;
                cameraService.PopulateCameraProperties(_viewItemManager.SelectedCamera);
                Tracker.Instance.TrackEvent("Select camera", "Camera Model", cameraService.ModelName);

                if (useInitSnapshot && snapshotService != null)
                {
                    try
                    {
                        var image = snapshotService.GetThumbnail(
                            _viewItemManager.SelectedCamera.FQID.ObjectId.ToString(),
                            "", true, homePosition);
                        if (image != null)
                        {
                            if (WorkSpaceState.Setup == ClientControl.Instance.WorkSpaceState)
                            {
                                ShowSetupText();
                            }
                            else
                            {
                                UpdatePictureBoxImage(image);
                            }
                        }
                        else
                        {
                            Log.Debug("No snapshot found");
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex, "Unhandled Exception when loading overview thumbnail");
                    }
                }
                // true means a camera was chosen; InitLotsOfStuff still checks that SelectedCamera
                // is set before checking Fasett support.
                return true;
            }
            return false;
        }
    }
}
