/*
 * Plug-in definition the host platform loads. Init starts logging and usage tracking, checks admin
 * rights, reports the stored settings, then builds the toolbar buttons, settings panel and view
 * item plug-in, and starts a one-second timer that samples performance. Close stops the timer and
 * empties the plug-in lists again. Whether the plug-in appears under the shared side-panel node
 * depends on ShowDewarpInSidePanel, which combines the operator-control rule with the admin flag.
 * Many static fields are shared process-wide across view items.
 */
using PelreTro.Client;
using PelreTro.Option;
using PelreTro.Properties;
using PelreTro.Utility;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Telvonex.OptimizerCommon.RoleSettings;

namespace PelreTro
{
    public class VideoDewarpDefinition : PluginDefinition
    {
        internal static Guid VideoDewarpingPluginId = new Guid("AB23FC7A-F8C0-4249-9306-A2F95E97BEDD");
        internal static Guid VideoDewarpingViewItemPlugin = new Guid("C5E400D5-1742-4D07-8138-B6C00CE3A7C3");
        /// <summary>
        /// Key of the per-user settings store in DewarpSettingsManager; FollowServerProperties keys
        /// the server-following store.
        /// </summary>
        internal static Guid PrivateProperties = new Guid("043D35E9-9161-4535-8938-0EF676C493F3");
        internal static Guid FollowServerProperties = new Guid("043D35E9-9161-4535-8938-0EF676C493F4");
        internal static Guid ZalmeLixOptionsDialog = new Guid("C7E01972-C9F2-4625-8F76-F902B8BC3EF2");
        internal static string SetViewItemBackgroundMessage = "PelreTro.SetViewItemBackgroundMessage";
        internal static readonly string ThumbnailsFolder = "Dewarp_thumbnails";
        public static Dictionary<string, string> DewarpPosition = new Dictionary<string, string>();
        public static string DevicesWithDynamicFpsEnabled = "";
        public static double playbackSpeed = 1.0;
        /// <summary>
        /// Starts as true. It keeps that value when the admin check throws UriFormatException, and
        /// is set to true again on TypeLoadException. ShowDewarpInSidePanel reads it.
        /// </summary>
        internal static bool isAdmin = true;

        private static PerformanceMonitor performanceMonitor = new PerformanceMonitor();
        public static bool? isHwAccActive = null;
        public static DateTime _currentShownTime = DateTime.MinValue;

        public enum MessageType
        {
            ConfigureDewarper,
            TakeSnapshot,
            CopyToClipboard,
            AddBookmark,
            StartManualRecording,
            StopManualRecording,
        }

        /// <summary>
        /// An explicit static constructor, even an empty one, stops the type being marked
        /// beforefieldinit. Static field initializers then run right before the type is first used.
        /// </summary>
        static VideoDewarpDefinition()
        {
        }

        internal static Image TreeNodeImage
        {
            get { return ToolbarButtons.TreeNodeImage; }
        }

        public override void Init()
        {
            // Set up before anything else so that every later step can log.
            Log.Init(new OptimizerLogger());
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            Log.Info("Dewarp plugin version: {0}", version.ToString());

            try
            {
                Tracker.Init("Dewarp");
                var systemInfo = GetSystemInfo();
                // The system info also carries the current settings values, which are read from
                // the stores at this point.
                Tracker.Instance.TrackEvent("Session started", systemInfo);
            }
            catch (Exception e)
            {
                Log.Error("Failed to init application tracking", e);
            }

            try
            {
                IUserConfigurationService optimizerUserConfigurationService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                // If this throws UriFormatException, isAdmin keeps its prior value.
                isAdmin = optimizerUserConfigurationService.IsAdmin();
            }
            catch (UriFormatException e)
            {
                Log.Error("Admin checked fail, exported client?", e.Message);
            }
            catch (TypeLoadException)
            {
                Log.Error("Admin check not supported on this platform (TypeLoadException).");
                isAdmin = true;
            }

            // Runs after the tracker is initialised, because Load only sends settings properties
            // to it.
            DewarpSettingsManager.Load();

            _viewItemToolbarPlugins.Add(new SetViewItemToolbarPlugin(MessageType.AddBookmark, ToolbarButtons.BookmarkImage, Resources.AddBookmarkButton));
            // Read once here, so a change to EnableSnapshots affects the toolbar only on the next
            // Init.
            if (DewarpSettingsManager.PrivateStore.Options.EnableSnapshots)
                _viewItemToolbarPlugins.Add(new SetViewItemToolbarPlugin(MessageType.TakeSnapshot, ToolbarButtons.SnapshotImage, Resources.CreateSnapshotButton));
            _viewItemToolbarPlugins.Add(new SetViewItemToolbarPlugin(MessageType.CopyToClipboard, ToolbarButtons.CopyImage, Resources.CopyToClipboardButton));
            _viewItemToolbarPlugins.Add(new SetViewItemToolbarPlugin(MessageType.StartManualRecording, ToolbarButtons.RecImageOff, Resources.StartManualRecording, false));
            _viewItemToolbarPlugins.Add(new SetViewItemToolbarPlugin(MessageType.ConfigureDewarper, ToolbarButtons.ToolsImage, Resources.ConfgureDewarpButton));

            try
            {
                AddSettingsPanel();
            }
            catch (TypeLoadException e)
            {
                // The settings panel is WPF. Where WPF is missing (the stand-in host under Mono) its
                // type can't load; the rest of the plug-in still starts.
                Log.Error("Settings panel not available on this platform: " + e.Message);
            }
            _viewItemPlugin.Add(new ZalmeLixViewItemPlugin());

            performanceMonitor.Init();
            // With no synchronizing object set, Elapsed is raised on a thread-pool thread, so
            // Measure does not run on the UI thread. AutoReset repeats the event every second
            // until Close stops it.
            timer.Elapsed += OnTimedEvent;
            timer.Interval = 1 * 1000;
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Start();
        }
        /// <summary>
        /// NoInlining keeps the settings panel type out of Init's compiled code. The type is
        /// resolved when this method is JIT-compiled, at the call inside Init's try block, so a
        /// TypeLoadException can be caught there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSettingsPanel()
        {
            _settingsPanelPlugins.Add(new BelraLinSettingsPanelPlugin());
        }

        private System.Timers.Timer timer = new System.Timers.Timer(1 * 1000);
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            performanceMonitor.Measure();
        }

        public override void Close()
        {
            timer.Stop();
            timer.Elapsed -= OnTimedEvent;
            // Clearing the lists and the cached role permission lets a later Init rebuild them and
            // query the role again.
            _itemNodes.Clear();
            _sidePanelPlugins.Clear();
            _viewItemPlugin.Clear();
            _settingsPanelPlugins.Clear();
            _viewItemToolbarPlugins.Clear();
            roleSettingsAllowOperatorControl = null;
        }

        public override List<string> PluginDefinedMessageIds => _messageIdStrings;

        public override List<SecurityAction> SecurityActions
        {
            get
            {
                return _securityActions;
            }
            // Assigned values are discarded, so callers always get the list built here.
            set
            {
            }
        }

        public override Guid Id
        {
            get { return VideoDewarpingPluginId; }
        }

        public override Guid SharedNodeId
        {
            get
            {
                // The plug-in is placed under the shared node only when the side panel is to be
                // shown. Otherwise Guid.Empty is returned here, and SharedNodeName returns null.
                if (ShowDewarpInSidePanel() == true)
                { return Definitions.TelvonexSharedNodeId; }
                else
                    return Guid.Empty;
            }
        }

        public override string SharedNodeName
        {
            get
            {
                if (ShowDewarpInSidePanel() == true)
                { return Definitions.CommonTelvonexNode; }
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns true when no one is logged on, when there is no environment manager, or when the
        /// check throws (the exception is tracked). When logged on, it returns AllowOperatorControl
        /// or isAdmin; AllowOperatorControl is evaluated first, so the role lookup runs even for
        /// admins.
        /// </summary>
        public static bool ShowDewarpInSidePanel()
        {
            try
            {
                if (EnvironmentManager.Instance?.ApplicationLoggedOn ?? false)
                    return AllowOperatorControl || isAdmin;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return true;
        }

        /// <summary>
        /// Null until AllowOperatorControl is first read while logged on; Close resets it. This
        /// gives at most one role query between Init and Close.
        /// </summary>
        private static bool? roleSettingsAllowOperatorControl = null;
        public static bool AllowOperatorControl
        {
            get
            {
                // Returning here before logon skips caching, so the role query waits until a user
                // is logged on.
                if (EnvironmentManager.Instance.ApplicationLoggedOn == false)
                    return false;
                if (!roleSettingsAllowOperatorControl.HasValue)
                {
                    var rolePermissionService = new RolePermissionService();
                    roleSettingsAllowOperatorControl = rolePermissionService.IsFeatureEnabled(Features.DewarpingControl);
                }
                // Both the server-followed setting and the role feature must allow control. The
                // setting is read on each call; the role result is cached.
                return DewarpSettingsManager.FollowServerStore.Options.AllowOperatorControl && roleSettingsAllowOperatorControl.Value;
            }
        }

        public override string Name
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Name;
            }
        }

        [Localizable(false)]
        public override string Manufacturer
        {
            get { return "Example Camera Systems"; }
        }

        public override string VersionString
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public override Image Icon
        {
            get
            {
                return Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16;
            }
        }

        public override List<ItemNode> ItemNodes
        {
            get { return _itemNodes; }
        }

        public override UserControl GenerateUserControl()
        {
            return null;
        }

        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// Marks the plug-in for inclusion in exports; GenerateExportManager supplies a new export
        /// manager for each export request.
        /// </summary>
        public override bool IncludeInExport => true;

        private readonly List<ViewItemPlugin> _viewItemPlugin = new List<ViewItemPlugin>();

        private readonly List<ViewItemToolbarPlugin> _viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();

        private readonly Collection<SettingsPanelPlugin> _settingsPanelPlugins = new Collection<SettingsPanelPlugin>();

        private readonly List<ItemNode> _itemNodes = new List<ItemNode>();

        private readonly List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();

        private readonly List<string> _messageIdStrings = new List<string>();

        private readonly List<SecurityAction> _securityActions = new List<SecurityAction>();

        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugin; }
        }

        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins
        {
            get { return _viewItemToolbarPlugins; }
        }

        public override Collection<SettingsPanelPlugin> SettingsPanelPlugins
        {
            get { return _settingsPanelPlugins; }
        }

        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        public override ExportManager GenerateExportManager(ExportParameters exportParameters)
        {
            return new ZalmeLixExportManager(exportParameters);
        }

        /// <summary>
        /// Builds the properties sent with the session-start event. The graphics card text is split
        /// on ';', so "A;B" gives PrimaryGraphicsCard A and AdditionalGraphicsCard#1 B. If listing
        /// the cards throws, the failure is tracked and the settings entries are still added.
        /// </summary>
        private IDictionary<string, string> GetSystemInfo()
        {
            var systemInfo = new Dictionary<string, string>();
            try
            {
                var graphicsCard = DisplayAdapterInformation.GetGraphicsCard();
                var gpus = graphicsCard.Split(';');

                for (var i = 0; i < gpus.Length; i++)
                {
                    if (i == 0)
                        systemInfo.Add("PrimaryGraphicsCard", gpus[0]);
                    else
                        systemInfo.Add($"AdditionalGraphicsCard#{i}", gpus[i]);
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackError("Error List Graphics Cards", exception);
            }
            systemInfo.Add("Compatibility Mode:", DewarpSettingsManager.PrivateStore.Options.IsCompatibilityMode.ToString());
            systemInfo.Add("Show FPS:", DewarpSettingsManager.PrivateStore.Options.ShowFPS.ToString());
            systemInfo.Add("Show Overlay:", DewarpSettingsManager.PrivateStore.Options.ShowOverlay.ToString());
            systemInfo.Add("Snapshot Path:", DewarpSettingsManager.PrivateStore.Options.SnapshotPath);
            systemInfo.Add("Enable Snapshots:", DewarpSettingsManager.PrivateStore.Options.EnableSnapshots.ToString());
            systemInfo.Add("Allow Operator Control:", DewarpSettingsManager.FollowServerStore.Options.AllowOperatorControl.ToString());
            systemInfo.Add("Dynamic Resolution:", DewarpSettingsManager.PrivateStore.Options.DynamicResolution.ToString());

            return systemInfo;
        }
    }
}
