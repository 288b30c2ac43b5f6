/*
 * Runs the dewarp engine inside a WPF view item and feeds it frames from worker threads. Init
 * builds a WinForms picture box in windowsFormsHost, whose window handle is the engine's render
 * target, wires the menu and leaves the rest of the setup to an asynchronous task. The engine is
 * only touched under transformLock; a restart takes transformRestartLock first, and rendering
 * waits only a bounded time for the lock. Live frames wait in a queue signalled by waitForFrame
 * and are paced by LiveViewThread, while playback frames go straight through RenderPlaybackFrame.
 * Volatile flags stop the loops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;
using PelreTro.Client.Data;
using PelreTro.Client.Forms;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Live;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Proxy.RecorderServices;
using WinForms = System.Windows.Forms;

namespace PelreTro.Client
{
    /// <summary>
    /// The dewarp view item: the camera's live or recorded frames go through the dewarp engine
    /// (Transformer.Transform), which renders them into a WinForms surface hosted in the WPF control.
    /// This part holds the construction, Init, the fields and the render loops.
    /// </summary>
    internal partial class ZalmeLixViewItemWpfUserControl : ViewItemWpfUserControl, ISendDriverCommands
    {
        #region Constants

        private const int TimerInterval = 200;
        /// <summary>
        /// Height of the bottom-docked toolbar button panel built in CreateRenderSurface.
        /// </summary>
        private const int ToolbarHeight = 30;
        private const int PreventDeadlockTimeout = 1000;
        /// <summary>
        /// RenderFrame waits this long for transformLock and then drops the frame, so a render
        /// thread is not blocked while a restart holds the lock.
        /// </summary>
        private const int RenderLockWaitMs = 100;
        private const int WorkerThreadJoinTimeoutMs = 5000;
        private const int RenderingWaitTimeoutMs = 5000;
        private const int AMVStoppedBeforeRunningHResult = unchecked((int)0x80040227);
        private const double exportButtonBottom = 40;
        /// <summary>
        /// WarnIfOldSmartClient warns when the version read from the product text is below 10.0.
        /// </summary>
        private static readonly Version MinimumSmartClientVersion = new Version(10, 0);

        // Marks a position saved as the home position; it is also part of the thumbnail's file name.
        private const string homePosition = "#Home";
        private readonly string paramCgiPath = "telvonex-cgi/view/param.cgi";
        private readonly string apiPath = "telvonex-cgi/transform-table.cgi";
        private readonly string identificationProperty = "Properties.TransformTable.TransformTable";

        #endregion

        #region Fields

        // Inside a WPF control the name Resources means FrameworkElement.Resources; this property of
        // the same name and type lets Resources.X reach the plug-in's strings.
        private static new Resources Resources => null;

        // Set by the XAML (IComponentConnector.Connect).
        internal ZalmeLixViewItemWpfUserControl DewarpWpfUserControl;
        internal System.Windows.Controls.Grid gridMain;
        internal WindowsFormsHost windowsFormsHost;
        internal System.Windows.Controls.Image picLive;
        internal System.Windows.Controls.Image picMotionDetected;
        internal System.Windows.Controls.Image picRec;
        internal System.Windows.Controls.Image picGrey;
        internal System.Windows.Controls.Image picYellow;
        internal System.Windows.Controls.Image picCameraDisconnected;
        internal System.Windows.Controls.Canvas canvasMain;
        internal System.Windows.Controls.Image imageMain;
        internal System.Windows.Controls.TextBlock labelName;
        private bool _contentLoaded;

        private readonly ZalmeLixViewItemManager _viewItemManager;
        /// <summary>
        /// The dewarp engine. Its Start, Stop and RenderFrame calls and table changes in this part
        /// all run with transformLock held.
        /// </summary>
        private Transformer.Transform transform;
        private ICameraService cameraService;
        private IResolutionService resolutionService;
        private ISnapshotService snapshotService;
        private IManualRecordService manualRecordService;
        private FollowServerSettingsService followServerSettingsService;
        private DriverCommandService driverCommandService;
        private TextOverlay textOverlay;
        /// <summary>
        /// Holds the camera's tables. With more than one, isFasettConfigEnabled offers the table
        /// menu.
        /// </summary>
        private readonly TransformCollection _transforms = new TransformCollection();
        private SelectMountTypeForm mountTypeForm;
        private HorizonCalibration horizonCalibrationForm;
        private ProgressDisplay progressDisplay;
        private SetViewItemToolbarPluginInstance recordingButton;
        private ExportCheckBoxWatcher exportModeListener;

        // The WinForms render surface inside windowsFormsHost and its menu.
        private WinForms.Panel panel;
        private WinForms.PictureBox renderSurfacePictureBox;
        private WinForms.Panel horizon;
        private WinForms.Panel showToolbarButtonPanel;
        /// <summary>
        /// Set when the picture box gets its window handle and zeroed when the handle is destroyed.
        /// The engine is only started while it is non-zero.
        /// </summary>
        private IntPtr renderSurfaceHandle;
        private readonly WinForms.ContextMenuStrip _myMenu = new WinForms.ContextMenuStrip();
        private readonly WinForms.ToolStripMenuItem MenuSettingsDisabled = new WinForms.ToolStripMenuItem(Resources.MenuSettingsDisabled);
        private readonly WinForms.ToolStripMenuItem MenuSetHomePosition = new WinForms.ToolStripMenuItem(Resources.MenuSetHomePosition);
        private readonly WinForms.ToolStripMenuItem MenuClearHomePosition = new WinForms.ToolStripMenuItem(Resources.MenuClearHomePosition);
        private readonly WinForms.ToolStripMenuItem MenuGotoHomePosition = new WinForms.ToolStripMenuItem(Resources.MenuGoToHomePosition);
        private readonly WinForms.ToolStripMenuItem MenuViewType = new WinForms.ToolStripMenuItem(Resources.MenuViewType);
        private readonly WinForms.ToolStripMenuItem MenuViewType_Normal = new WinForms.ToolStripMenuItem(Resources.ViewNormal);
        private readonly WinForms.ToolStripMenuItem MenuViewType_NormalOverview = new WinForms.ToolStripMenuItem(Resources.ViewOverview);
        private readonly WinForms.ToolStripMenuItem MenuViewType_Quad = new WinForms.ToolStripMenuItem(Resources.ViewQuad);
        private readonly WinForms.ToolStripMenuItem MenuViewType_Panorama = new WinForms.ToolStripMenuItem(Resources.ViewPanorama);
        private readonly WinForms.ToolStripMenuItem MenuViewType_EditView = new WinForms.ToolStripMenuItem(Resources.ViewEdit);
        private readonly WinForms.ToolStripMenuItem MenuViewType_ResetView = new WinForms.ToolStripMenuItem(Resources.ViewReset);
        private readonly WinForms.ToolStripMenuItem MenuViewTypeFasett = new WinForms.ToolStripMenuItem(Resources.MenuViewTypeFasett);
        private readonly WinForms.ToolStripMenuItem MenuViewTypeFasettWide = new WinForms.ToolStripMenuItem(Resources.BelraLinWideView);
        private readonly WinForms.ToolStripMenuItem MenuViewTypeFasettCalibration = new WinForms.ToolStripMenuItem(Resources.HorizonCalibration) { Name = "Calibrate" };
        private readonly WinForms.Timer timer = new WinForms.Timer();

        // State shared by the UI thread and the worker threads.
        private readonly object closeLock = new object();
        /// <summary>
        /// Guards transform. It is held by restarts and table changes, and taken with a bounded
        /// wait for every rendered frame.
        /// </summary>
        private readonly object transformLock = new object();
        /// <summary>
        /// Taken before transformLock in RestartTransformUnderLock. Code that needs both must keep
        /// this order, or two threads each holding one would wait on each other forever.
        /// </summary>
        private readonly object transformRestartLock = new object();
        private readonly object isAMVRunningLock = new object();
        private readonly object openLiveSessionLock = new object();
        private readonly object openPlaybackSessionLock = new object();
        private readonly object _bitmapVideoSourceNextLock = new object();
        private readonly object queueLock = new object();
        private readonly CancellationTokenSource closeCancellation = new CancellationTokenSource();
        /// <summary>
        /// Each Set of this AutoResetEvent lets one wait through, and Sets made while it is already
        /// signalled count as one. That is why LiveViewThread sets it again when frames remain.
        /// </summary>
        private readonly AutoResetEvent waitForFrame = new AutoResetEvent(false);
        /// <summary>
        /// Frames waiting for LiveViewThread, guarded by queueLock. Each dequeued frame is disposed
        /// after rendering, and any left when the thread ends are disposed then.
        /// </summary>
        private readonly Queue<LiveSourceBitmapContent> queue = new Queue<LiveSourceBitmapContent>();
        private readonly List<object> _messageRegistrationObjects = new List<object>();
        private readonly List<object> applicationEventRegistrations = new List<object>();
        /// <summary>
        /// These volatile flags are read by worker threads without a lock.
        /// </summary>
        private volatile bool closed;
        private volatile bool _stop;
        /// <summary>
        /// Starts true, so LiveViewThread leaves frames queued and renders none until live viewing
        /// is turned on.
        /// </summary>
        private volatile bool _stopLive = true;
        private volatile bool _stopPlayback = true;
        private volatile bool isAMVRunning;
        private volatile bool _requestInProgress;
        private volatile bool _redisplay;
        private Thread _fetchThread;
        private Thread liveViewThread;

        private BitmapLiveSource _bitmapLiveSource;
        private BitmapVideoSource _bitmapVideoSource;
        private BitmapVideoSource _bitmapVideoSourceNext;
        private PlaybackTimeInformationData _currentTimeInformation;
        private Item _selectedItem;
        private Item currentWindowItem;
        private volatile MyPlayCommand _nextCommand = MyPlayCommand.None;
        private DateTime _nextToFetchTime = DateTime.MinValue;
        private string playbackMode = "Stop";
        private string myPreviousPlaybackMode = "Stop";
        private bool amvActiveCalledWithoutStart;
        private bool firstTimePlayback;
        private Guid currentWorkSpace = Guid.Empty;
        private WorkSpaceState currentWorkSpaceState = WorkSpaceState.Normal;
        private Guid currentWindow = Guid.Empty;
        private Guid activeWindow = Guid.Empty;
        private Guid primaryDisplayWindow = Guid.Empty;

        private string dewarpPosition = "";
        private string lastKnownTransformPosition;
        private int transformPositionRefreshRequested;
        private bool isHomePositionSet;
        private bool transformInited;
        private bool isAMVRestartRequired;
        private bool couldNotStart;
        private bool showMountDialog;
        /// <summary>
        /// Cleared when the calibration window is first offered, so it opens at most once per
        /// control.
        /// </summary>
        private bool customTransformInitialCalibration;
        private string previousCameraMount = "";
        private bool previousFocus;
        private int myCurrentJoystickSensitivity;
        private bool isYV12 = false;
        private bool makeGrey;
        private bool oldMakeGrey;
        private bool previousGlobalShowOverlay;
        private bool hasTrackedOnce;
        private bool viewerRestarted;
        private bool FPSNotAvailable;
        private bool smallHeader;
        private bool isExportSelectionVisible;
        private bool alwaysShowToolbarArea;
        private bool showToolbarExpansion;
        private System.Windows.Point topLeftPoint;

        // Rendering sizes and frame timing (times in 100 ns ticks).
        private double myFrameRate;
        /// <summary>
        /// Ticks per frame, handed to the engine's Start. Without a frame rate it comes from
        /// consecutive frame times: 400,000 ticks apart is 40 ms, or 25 frames per second.
        /// </summary>
        private long myAvgTimePerFrame;
        private long myPreviousBeginTime;
        private int myPreviousInputWidth, myPreviousInputHeight, myPreviousOutputWidth, myPreviousOutputHeight;
        private int _newWidth, _newHeight;
        private long samples, numFramesRendered, diffSum;
        private long lastTimeStamp;
        private DateTime myFirstReceiveTimeUTCNow = DateTime.MinValue;
        private DateTime lastLiveViewResolutionEvaluation = DateTime.MinValue;
        /// <summary>
        /// long.MaxValue means no offset has been found yet. Until it changes, RenderLiveFrame
        /// renders frames as soon as they are dequeued, without holding them.
        /// </summary>
        private long timeOffset = long.MaxValue;
        private long totalTimeOffsetDev;
        private long renderMargin;
        /// <summary>
        /// 100 ms is 1,000,000 ticks; a frame is held for at most twice this, 200 ms.
        /// </summary>
        private readonly long renderMarginTarget = 100 * TimeSpan.TicksPerMillisecond;
        private long timeCalibrationInterval = 2000;
        private readonly TimeAdjuster timeAdjuster = new TimeAdjuster();
        private readonly TimeAdjuster deviationAdjuster = new TimeAdjuster();
        private readonly TimeAdjuster holdTimes = new TimeAdjuster();
        private readonly TimeAdjuster renderingTotalTimes = new TimeAdjuster();
        private readonly Stopwatch timestampAdjustTimer = new Stopwatch();
        private readonly Stopwatch timeSinceLastMovement = new Stopwatch();
        private readonly Stopwatch timeSinceLastRenderedFrame = new Stopwatch();
        /// <summary>
        /// Started at construction, so it measures from creation until something restarts it.
        /// </summary>
        private readonly Stopwatch myTimeSinceLastResize = Stopwatch.StartNew();

        /// <summary>The table menu of a multi-sensor camera is offered when it has more than one table.</summary>
        private bool isFasettConfigEnabled => _transforms.Count > 1;

        #endregion

        public ZalmeLixViewItemWpfUserControl(ZalmeLixViewItemManager viewItemManager)
        {
            _viewItemManager = viewItemManager;
            // Loads the XAML, which fills the internal element fields such as labelName and
            // windowsFormsHost that Init uses.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the render surface and its menu, reads the stored position, starts the driver
        /// commands and then initializes the camera and the dewarp engine off the UI thread.
        /// </summary>
        public override void Init()
        {
            try
            {
                // Either part may be missing, and currentWindow then falls back to Guid.Empty.
                currentWindowItem = WindowInformation?.Window;
                currentWindow = currentWindowItem?.FQID?.ObjectId ?? Guid.Empty;
                // With no camera selected, the label shows the plug-in's default name.
                labelName.Text = _viewItemManager.SelectedCamera?.Name ?? Resources.DewarpNiceName;

                // The surface comes first because the engine can only start once the picture box
                // has a window handle.
                CreateRenderSurface();
                CreateMenuItems();
                mountTypeForm = new SelectMountTypeForm();

                SetupDewarpPosition();
                InitiateDriverCommand();
                // Init returns without waiting for this task, which is handed to the tracker under
                // the given name.
                InitAsync().Track(Tracker.Instance, "Dewarp view item init");
            }
            catch (Exception ex)
            {
                // A failure in any step above marks the item as not started and shows the error
                // text instead of video.
                couldNotStart = true;
                Tracker.Instance.TrackException(ex, "Unhandled Exception at Init()");
                ShowText(Resources.DewarpError, ex.Message);
            }
        }

        private void CreateRenderSurface()
        {
            panel = new WinForms.Panel { Dock = WinForms.DockStyle.Fill, BackColor = System.Drawing.Color.Black };
            renderSurfacePictureBox = new WinForms.PictureBox { Dock = WinForms.DockStyle.Fill, BackColor = System.Drawing.Color.Black };
            // A 2-pixel yellow line, hidden at first. It is not docked, so code has to set its
            // position.
            horizon = new WinForms.Panel { Height = 2, BackColor = System.Drawing.Color.Yellow, Visible = false };
            showToolbarButtonPanel = new WinForms.Panel { Height = ToolbarHeight, Dock = WinForms.DockStyle.Bottom, Visible = false };

            renderSurfacePictureBox.HandleCreated += RenderSurfacePictureBoxHandleCreated;
            renderSurfacePictureBox.HandleDestroyed += RenderSurfacePictureBoxHandleDestroyed;
            renderSurfacePictureBox.MouseMove += RenderSurfacePictureBoxMouseMove;
            renderSurfacePictureBox.MouseUp += RenderSurfacePictureBoxMouseUp;
            renderSurfacePictureBox.MouseDown += RenderSurfacePictureBoxMouseDown;
            renderSurfacePictureBox.MouseWheel += RenderSurfacePictureBoxMouseWheel;
            renderSurfacePictureBox.MouseDoubleClick += RenderSurfacePictureBoxMouseDoubleClick;
            renderSurfacePictureBox.MouseClick += RenderSurfacePictureBoxClick;

            // The order matters. The first-added horizon is on top of the z-order and is drawn
            // over the picture. WinForms docks in reverse z-order, so the last-added toolbar panel
            // takes the bottom strip before the picture box fills the rest.
            panel.Controls.Add(horizon);
            panel.Controls.Add(renderSurfacePictureBox);
            panel.Controls.Add(showToolbarButtonPanel);
            windowsFormsHost.Child = panel;
        }

        private void CreateMenuItems()
        {
            MenuSetHomePosition.Click += MenuSetHomePosition_Click;
            MenuClearHomePosition.Click += MenuClearHomePosition_Click;
            MenuGotoHomePosition.Click += MenuGotoHomePosition_Click;
            MenuViewType_Normal.Click += MenuViewType_Normal_Click;
            MenuViewType_NormalOverview.Click += MenuViewType_NormalOverview_Click;
            MenuViewType_Panorama.Click += MenuViewType_Panorama_Click;
            MenuViewType_EditView.Click += MenuViewTypeEditView_Click;
            MenuViewType_ResetView.Click += MenuViewTypeResetView_Click;
            MenuViewTypeFasettWide.Click += MenuViewTypeFasettWide_Click;
            MenuViewTypeFasettCalibration.Click += MenuViewTypeFasettCalibration_Click;
            MenuViewType_ResetView.Visible = false;
        }

        private void RenderSurfacePictureBoxHandleCreated(object sender, EventArgs e)
        {
            renderSurfaceHandle = renderSurfacePictureBox.Handle;
            // A new handle means the engine has to be started against it again; the flag stays set
            // until UpdateRenderingState clears it.
            isAMVRestartRequired = true;
        }

        private void RenderSurfacePictureBoxHandleDestroyed(object sender, EventArgs e)
        {
            // A zero handle makes RestartTransformUnderLock return false, so the engine is never
            // started on a destroyed window.
            renderSurfaceHandle = IntPtr.Zero;
        }

        private void CreateSnapshotService()
        {
            try
            {
                // The folder lies under the local application data folder. The trailing separator
                // lets file names be appended directly.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Telvonex", VideoDewarpDefinition.ThumbnailsFolder) + Path.DirectorySeparatorChar;
                snapshotService = new SnapshotService(folder);
            }
            catch (Exception ex)
            {
                // On failure snapshotService stays null, and SaveOverviewThumbnailOnce then does
                // nothing.
                Tracker.Instance.TrackError("Could not create the thumbnail folder", ex);
            }
        }

        private void CreateCameraService()
        {
            // Offline mode gets the offline camera and resolution services; otherwise the online
            // ones are used.
            if (EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                cameraService = new OfflineCameraService();
                resolutionService = new OfflineResolutionService();
            }
            else
            {
                cameraService = new CameraService();
                resolutionService = new ResolutionService();
            }
        }

        /// <summary>Warns once when the Smart Client is older than the platform the dewarping needs.</summary>
        private void WarnIfOldSmartClient()
        {
            var product = EnvironmentManager.Instance.EnvironmentProduct ?? string.Empty;
            // The last word of the product text is parsed as the version: "... 9.1" gives 9.1,
            // which is below 10.0, so the warning shows. A last word that is not a version, or
            // empty text, shows nothing. With no space, LastIndexOf returns -1 and the whole text
            // is parsed.
            if (Version.TryParse(product.Substring(product.LastIndexOf(' ') + 1), out var version) && version < MinimumSmartClientVersion)
            {
                MessageHandler.ShowMessage(new Guid("c1c3d4e0-5b0b-4c39-9d1a-6a1f2e4f9b10"), SmartClientMessageDataType.Warning,
                    Resources.XProtectNotFullyCompatibleWithDewarp);
            }
        }

        private void SetUpApplicationEventListeners()
        {
            // Each registration object is kept so RemoveApplicationEventListeners can unregister
            // exactly these receivers.
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(PlaybackTimeChangedHandler,
                new MessageIdFilter(MessageId.SmartClient.PlaybackCurrentTimeIndication)));
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(PlaybackCommandHandler,
                new MessageIdFilter(MessageId.SmartClient.PlaybackCommand)));
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(ShownWorkSpaceChangedHandler,
                new MessageIdFilter(MessageId.SmartClient.ShownWorkSpaceChangedIndication)));
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(WorkSpaceStateChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.WorkSpaceStateChangedIndication)));
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(SelectedViewChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.SelectedViewChangedIndication)));
            applicationEventRegistrations.Add(EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication)));
            // SessionSwitch is a static event, so it keeps this control reachable until
            // RemoveApplicationEventListeners detaches the handler.
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
            CallModeHandlerWithCurrentState();
        }

        private void RemoveApplicationEventListeners()
        {
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
            foreach (var registration in applicationEventRegistrations)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(registration);
            }
            // Clearing the list means a second call unregisters nothing.
            applicationEventRegistrations.Clear();
        }

        /// <summary>A transform table chosen in the multi-sensor menu ("None" turns stitching off).</summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            // Any sender other than a ToolStripMenuItem makes the cast throw.
            var menuItem = (WinForms.ToolStripMenuItem)sender;
            byte[] table = null;
            // Table items carry their collection entry in Tag. An item without one is the "None"
            // choice and leaves table null.
            if (menuItem.Tag is KeyValuePair<string, Tuple<string, string>> transformEntry)
            {
                _viewItemManager.SelectedTransform = transformEntry.Key;
                table = Convert.FromBase64String(transformEntry.Value.Item1);
            }
            else
            {
                _viewItemManager.SelectedTransform = "None";
            }
            foreach (WinForms.ToolStripItem item in MenuViewTypeFasett.DropDownItems)
            {
                if (item is WinForms.ToolStripMenuItem choice)
                {
                    // Radio-style: of the table items, only the clicked one stays checked.
                    choice.Checked = choice == menuItem;
                }
            }
            // Held so the table cannot change while a frame is being rendered.
            lock (transformLock)
            {
                SetTransform(table);
            }
            Tracker.Instance.TrackEvent("Transform table selected", "Table", _viewItemManager.SelectedTransform);
        }

        /// <summary>The view item's place on screen, for the export check box watcher (any thread).</summary>
        private System.Windows.Rect GetPluginWindowRect()
        {
            var rect = System.Windows.Rect.Empty;
            // rect stays Empty when the control is not hosted in a window. Rect.Contains on an
            // empty rect is false, so the watcher then matches no check box.
            TryInvokeOnUiThread(() =>
            {
                if (System.Windows.PresentationSource.FromVisual(this) != null)
                {
                    // PointToScreen gives device pixels, the same units as UI Automation bounding
                    // rectangles.
                    rect = new System.Windows.Rect(PointToScreen(new System.Windows.Point(0, 0)), PointToScreen(new System.Windows.Point(ActualWidth, ActualHeight)));
                }
            });
            return rect;
        }

        private void OnExportSelectionVisibilityChanged(bool visible)
        {
            isExportSelectionVisible = visible;
            SetHeaderSize();
        }

        private static int make_even(int value)
        {
            // Rounds toward zero to an even number: 7 gives 6, 6 stays 6, and -3 gives -2.
            return value - value % 2;
        }

        #region Dewarp engine

        /// <summary>
        /// Stops the engine, starts it again with the new sizes from the position it had, and puts
        /// back its mode, mount and text overlay exclusion. Locks in the order restart, then render.
        /// </summary>
        private bool RestartTransformUnderLock(int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight,
            string position, double pitch, double roll, bool wasRunning, bool shouldLimitFps)
        {
            lock (transformRestartLock)
            {
                lock (transformLock)
                {
                    // With no engine, a closing control or no handle, nothing is stopped or
                    // started and the caller gets false.
                    if (transform == null || closed || renderSurfaceHandle == IntPtr.Zero)
                    {
                        return false;
                    }
                    if (wasRunning)
                    {
                        // A running engine is stopped first so that Start begins a fresh session
                        // with the new sizes.
                        StopAMV();
                    }
                    try
                    {
                        // Mount, view mode and overview flag are set before Start so the new
                        // session uses them.
                        transform.SetCameraMount(_viewItemManager.CameraMount);
                        transform.SetViewMode(_viewItemManager.CameraView);
                        transform.SetOverviewMode(_viewItemManager.CameraViewCheckBox);
                        // Start gets the target handle, the input and output sizes, the frame time
                        // in ticks, and the given position, pitch and roll.
                        if (!transform.Start(renderSurfaceHandle, theInputWidth, theInputHeight, theOutputWidth, theOutputHeight,
                                myAvgTimePerFrame, position, pitch, roll, shouldLimitFps))
                        {
                            couldNotStart = true;
                            ShowText(Resources.DewarpError, Resources.CouldNotStartRendering);
                            return false;
                        }
                        if (textOverlay != null)
                        {
                            // The overlay is computed from the new output height and input size,
                            // so it is redone after every start.
                            TextOverlayHandler.SetOverlayTransform(ref transform, ref cameraService, textOverlay, theOutputHeight, theInputHeight, theInputWidth);
                        }
                    }
                    catch (Exception ex)
                    {
                        couldNotStart = true;
                        Tracker.Instance.TrackException(ex, "Could not start rendering");
                        // Which message is shown depends on whether compatibility mode is already
                        // on.
                        ShowText(Resources.DewarpError, DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode
                            ? Resources.CouldNotStartRendering : Resources.RenderingFailedTryCompatibilityMode);
                        return false;
                    }
                    // Set only after a successful start; RenderFrame draws nothing until
                    // isAMVRunning is true.
                    isAMVRunning = true;
                    transformInited = true;
                    return true;
                }
            }
        }

        /// <summary>
        /// Keeps the sizes and frame time last used and the current mount, and clears the restart
        /// flag. Resetting samples starts the measurement over, and the host is shown again.
        /// </summary>
        private void UpdateRenderingState(int theInputWidth, int theInputHeight, int theOutputWidth, int theOutputHeight, long theAvgTimePerFrame)
        {
            myPreviousInputWidth = theInputWidth;
            myPreviousInputHeight = theInputHeight;
            myPreviousOutputWidth = theOutputWidth;
            myPreviousOutputHeight = theOutputHeight;
            myAvgTimePerFrame = theAvgTimePerFrame;
            previousCameraMount = _viewItemManager.CameraMount;
            isAMVRestartRequired = false;
            samples = 0;
            ChangeWFHVisibility(true);
        }

        /// <summary>A stitching camera without a stored pitch and roll is calibrated once when it first renders.</summary>
        private void TryOpenCalibrationIfNeeded(bool usesCustomTransform)
        {
            // Offered only when a stitching table is in use, only while the flag is set, and only
            // to admins or when operators may control the view.
            if (usesCustomTransform && customTransformInitialCalibration && (VideoDewarpDefinition.isAdmin || VideoDewarpDefinition.AllowOperatorControl))
            {
                customTransformInitialCalibration = false;
                // The window opens later on the UI thread. By then the control may have closed or
                // the window may already be open, so both are checked again.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!closed && horizonCalibrationForm == null)
                    {
                        OpenHorizonCalibration();
                    }
                }));
            }
        }

        private void StopAMV()
        {
            // With no engine there is nothing to stop.
            transform?.Stop();
        }

        private void OnStreamInfo(int width, int height)
        {
            Log.Debug("Stream info: {0}x{1}", width, height);
            // The stream's new size becomes the input size, and a position refresh is requested.
            myPreviousInputWidth = width;
            myPreviousInputHeight = height;
            RequestTransformPositionRefresh();
        }

        private void OnBeginStreamReset()
        {
            Log.Debug("Stream reset begins");
        }

        private void OnEndStreamReset()
        {
            Log.Debug("Stream reset ended");
            RequestTransformPositionRefresh();
        }

        /// <summary>Hands one frame to the engine; the caller keeps and disposes the frame.</summary>
        private bool RenderFrame(IntPtr pixels, int stride, int width, int height)
        {
            // If a restart still holds the lock after RenderLockWaitMs (100 ms), the frame is
            // skipped and false is returned.
            if (!Monitor.TryEnter(transformLock, RenderLockWaitMs))
            {
                return false;
            }
            try
            {
                // Without an engine, or before a successful start, nothing is drawn; callers treat
                // false as a frame not shown.
                if (transform == null || !isAMVRunning)
                {
                    return false;
                }
                var started = Stopwatch.StartNew();
                var rendered = transform.RenderFrame(pixels, stride, width, height);
                // The render time in milliseconds is fed to renderingTotalTimes.
                renderingTotalTimes.AddValue(started.ElapsedMilliseconds);
                return rendered;
            }
            finally
            {
                // Reached only after TryEnter succeeded, so the lock is always held when it is
                // released here.
                Monitor.Exit(transformLock);
            }
        }

        /// <summary>Playback: the fetched recorded frame goes to the engine.</summary>
        private void RenderPlaybackFrame(BitmapData bitmapData)
        {
            try
            {
                // Only plane 0 is handed on, with its own stride, width and height.
                if (RenderFrame(bitmapData.GetPlanePointer(0), bitmapData.GetPlaneStride(0), bitmapData.GetPlaneWidth(0), bitmapData.GetPlaneHeight(0)))
                {
                    // On success the shown time is recorded, the render stopwatch restarted, the
                    // yellow marker hidden and the grey one set from makeGrey.
                    _redisplay = false;
                    VideoDewarpDefinition._currentShownTime = bitmapData.DateTime;
                    timeSinceLastRenderedFrame.Restart();
                    ChangeVisibility(picYellow, false);
                    ChangeVisibility(picGrey, makeGrey);
                }
                else
                {
                    // A failed render is remembered in amvActiveCalledWithoutStart.
                    amvActiveCalledWithoutStart = true;
                }
                // Recorded whether or not the frame was drawn.
                myPreviousPlaybackMode = playbackMode;
                firstTimePlayback = false;
            }
            finally
            {
                // Cleared even when rendering throws, so the next playback fetch is not left
                // waiting on a request that has already ended.
                _requestInProgress = false;
            }
        }

        /// <summary>
        /// Live: takes the queued frames in order and hands each to the engine once its time is due,
        /// holding frames that arrive early so that they are shown evenly.
        /// </summary>
        private void LiveViewThread()
        {
            try
            {
                while (!_stop)
                {
                    // The 500 ms timeout lets the loop notice _stop even when no frames arrive.
                    waitForFrame.WaitOne(500);
                    if (_stop)
                    {
                        break;
                    }
                    // Runs on every pass, before the live check, so position refreshes are handled
                    // while live is stopped too.
                    RefreshTransformPositionIfRequested();
                    if (_stopLive)
                    {
                        // While live is stopped, queued frames stay in place and are not dropped.
                        continue;
                    }

                    LiveSourceBitmapContent liveContent;
                    lock (queueLock)
                    {
                        if (queue.Count == 0)
                        {
                            continue;
                        }
                        liveContent = queue.Dequeue();
                        if (queue.Count > 0)
                        {
                            // One Set releases one wait, so with frames left the event is set
                            // again to start the next pass at once instead of after the 500 ms
                            // timeout.
                            waitForFrame.Set();
                        }
                    }

                    // Rendering happens outside queueLock so producers can keep queueing. The
                    // using block disposes the frame afterwards, even if rendering throws.
                    using (liveContent)
                    {
                        RenderLiveFrame(liveContent);
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "Unhandled Exception at LiveViewThread");
            }
            finally
            {
                // Frames still queued when the loop ends are disposed here.
                lock (queueLock)
                {
                    while (queue.Count > 0)
                    {
                        queue.Dequeue().Dispose();
                    }
                }
                lock (closeLock)
                {
                    // Cleared only if it still refers to this thread, so a newer live thread's
                    // reference is kept.
                    if (liveViewThread == Thread.CurrentThread)
                    {
                        liveViewThread = null;
                    }
                }
            }
        }

        private void RenderLiveFrame(LiveSourceBitmapContent liveContent)
        {
            // The receive time comes from CustomData when that holds a DateTime, converted to UTC;
            // otherwise it is now.
            var received = liveContent.CustomData is DateTime receivedLocal ? receivedLocal.ToUniversalTime() : DateTime.UtcNow;
            var timestamp = liveContent.BeginTime;
            // The first frame sets the baseline for the timing below and triggers the thumbnail.
            if (myFirstReceiveTimeUTCNow == DateTime.MinValue)
            {
                myFirstReceiveTimeUTCNow = received;
                timestampAdjustTimer.Restart();
                SaveOverviewThumbnailOnce(liveContent);
            }

            // Without a frame rate from the camera's settings it is taken from the frame times.
            if (myFrameRate <= 0 && myPreviousBeginTime != 0 && timestamp.Ticks > myPreviousBeginTime)
            {
                FPSNotAvailable = true;
                // For example, a previous frame at 1,000,000 ticks and this one at 1,400,000 gives
                // 400,000 ticks, or 40 ms per frame.
                myAvgTimePerFrame = timestamp.Ticks - myPreviousBeginTime;
            }
            // Updated for every frame, whether rendered or not.
            myPreviousBeginTime = timestamp.Ticks;

            // How late the frame arrived relative to the first one; the adjusters find the offset
            // that puts frames on an even time line.
            timeAdjuster.AddValue((received - myFirstReceiveTimeUTCNow).Ticks - (timestamp - myFirstReceiveTimeUTCNow).Ticks);
            // The value added above is simply receive time minus timestamp, since the baseline
            // cancels. A frame received 300 ms after the baseline and stamped 100 ms after it adds
            // 2,000,000 ticks.
            if (timeOffset != long.MaxValue)
            {
                // The due time is the frame's timestamp shifted by timeOffset and
                // totalTimeOffsetDev; the baseline terms cancel out.
                var due = myFirstReceiveTimeUTCNow + TimeSpan.FromTicks((timestamp - myFirstReceiveTimeUTCNow).Ticks + timeOffset + totalTimeOffsetDev);
                // A positive margin means the frame is early; a negative one means it is late.
                renderMargin = (due - DateTime.UtcNow).Ticks;
                deviationAdjuster.AddValue(renderMargin);
                // Hold in milliseconds, capped at 200 ms. A margin of 3,500,000 ticks gives 200 ms
                // and one of 500,000 gives 50 ms; zero or negative gives no hold.
                var hold = Math.Min(renderMargin, renderMarginTarget * 2) / TimeSpan.TicksPerMillisecond;
                // No hold if live was stopped in the meantime.
                if (hold > 0 && !_stopLive)
                {
                    holdTimes.AddValue(hold);
                    Thread.Sleep((int)hold);
                }
            }
            RenderMarginAdjustments(timestamp);

            if (RenderFrame(liveContent.GetPlanePointer(0), liveContent.GetPlaneStride(0), liveContent.GetPlaneWidth(0), liveContent.GetPlaneHeight(0)))
            {
                // Zero for the first rendered frame, while lastTimeStamp is still 0, so no rate is
                // shown for it.
                var diff = lastTimeStamp == 0 ? 0 : timestamp.Ticks - lastTimeStamp;
                if (diff > 0)
                {
                    ShowFPS(diff);
                }
                // The grey marker is hidden after a gap whose Elapsed.Seconds is above 2, or on
                // the first render, when the stopwatch has not run yet.
                if (timeSinceLastRenderedFrame.Elapsed.Seconds > 2 || !timeSinceLastRenderedFrame.IsRunning)
                {
                    ChangeVisibility(picGrey, false);
                }
                timeSinceLastRenderedFrame.Restart();
                // Tracked once per control.
                if (!hasTrackedOnce)
                {
                    hasTrackedOnce = true;
                    Tracker.Instance.TrackEvent("Live rendering started", "Resolution", liveContent.GetPlaneWidth(0) + "x" + liveContent.GetPlaneHeight(0));
                }
            }
            // Updated even when rendering failed, so the next diff is measured from this frame.
            lastTimeStamp = timestamp.Ticks;
        }

        /// <summary>The camera's whole picture is kept once per live session as its overview thumbnail.</summary>
        private void SaveOverviewThumbnailOnce(LiveSourceBitmapContent liveContent)
        {
            // No thumbnail is saved without the snapshot service or a selected camera.
            if (snapshotService == null || _viewItemManager.SelectedCamera == null)
            {
                return;
            }
            try
            {
                // Saved under the camera's object id.
                snapshotService.SaveOverviewThumbnail(liveContent, _viewItemManager.SelectedCamera.FQID.ObjectId.ToString());
            }
            catch (Exception ex)
            {
                // A failed save is logged and swallowed so rendering goes on.
                Log.Error("Could not save the overview thumbnail: " + ex.Message);
            }
        }

        #endregion
    }
}
