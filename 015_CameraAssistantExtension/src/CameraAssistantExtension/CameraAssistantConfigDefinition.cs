/*
 * Registers this extension with the video platform and builds the pieces it shows, choosing the
 * set by where it runs. Init runs first. In the Administration environment it fills adminItemNodes
 * and adminItemChildNodes with tree nodes, each gated by role features and server version. In the
 * Smart Client it fills the side panel, toolbar, view item and workspace plugin lists that the
 * overridden properties hand to the platform. Init then starts a background device data collection
 * that shares the cts token and the ACAP install states with the item managers found in the node
 * lists. Close later cancels that token, writes those states back and closes and clears the plugin
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.RoleSettings;
using Telvonex.OptimizerCommon.Services.SpeakerManager;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Util.DeviceState;
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.ActionManager;
using CameraAssistantExtension.Admin.CameraAssistant;
using CameraAssistantExtension.Admin.RootNode;
using CameraAssistantExtension.DeviceBrowser;
using CameraAssistantExtension.DeviceDiagnostics;
using CameraAssistantExtension.EventHelper;
using CameraAssistantExtension.ListManagement.LicensePlate;
using CameraAssistantExtension.Metadata;
using CameraAssistantExtension.OperatorControls;
using CameraAssistantExtension.OperatorControls.Services.Library;
using CameraAssistantExtension.PasswordManagement;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.RoleSettings;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement;
using CameraAssistantExtension.SecureEntry.Management;
using CameraAssistantExtension.SiteDesigner;
using CameraAssistantExtension.Speaker.Client;
using CameraAssistantExtension.Speaker.Client.UI;
using CameraAssistantExtension.Speaker.Common.Config;
using CameraAssistantExtension.Speaker.Legacy;
using CameraAssistantExtension.SystemOverview;
using CameraAssistantExtension.WebView;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.License;
using VideoOS.Platform.Messaging;
using Category = VideoOS.Platform.Admin.Category;

namespace CameraAssistantExtension
{
    /// <summary>
    /// Dispose frees only the token source; the rest of the teardown lives in Close, so Close has
    /// to run first or its call to Cancel meets a disposed source.
    /// </summary>
    public sealed class CameraAssistantConfigDefinition : PluginDefinition, IDisposable
    {
        /// <summary>
        /// Appended straight after the assembly's simple name to form the manifest resource name,
        /// so the leading dot supplies the separator: an assembly named MyAssembly is asked for
        /// "MyAssembly.Resources.Speaker.Admin.PluginIcon_16x16.png".
        /// </summary>
        [Localizable(false)]
        private static string speakerIconPath = ".Resources.Speaker.Admin.PluginIcon_16x16.png";
        /// <summary>
        /// Each Guid below is passed as the kind of an admin ItemNode, and the platform uses it to
        /// tell one node type from another, so changing a value changes the node's identity.
        /// </summary>
        private static readonly Guid roleSettingsKind = new Guid("6AD068B4-E959-4412-BF27-DCE6B3F7A670");
        /// <summary>
        /// Kind of the root node of the admin tree; every child node built in
        /// InitAdministratorPlugins names it as its parent kind.
        /// </summary>
        private static readonly Guid mineNoToolsKind = new Guid("C8C886C7-B6B2-4E73-AE80-1EFAAF70B303");
        private static readonly Guid telvonexConnectKind = new Guid("93C4555E-CB05-4333-8AA1-4E6E1B2117F2");
        private static readonly Guid telvonexDeviceKind = new Guid("a7a3026d-bbf0-42d9-89dd-803f56ff9bcc");
        private static readonly Guid passwordManagerKind = new Guid("00731F7A-63DF-4851-86DA-E7D3CE2836E9");
        private static readonly Guid actionManagerKind = new Guid("40DB936B-1489-415C-BB9F-9D4B5B687C9A");
        private static readonly Guid lpListManagerKind = new Guid("0A3EA518-E02B-4724-8050-59252B367585");
        private static readonly Guid operatorControlsKind = new Guid("A5D71502-11D9-4541-B340-5145651F3344");
        private static readonly Guid radarConfigKind = new Guid("e085e129-ab68-460a-b2d5-4a048ab474ab");
        /// <summary>
        /// Differs from telvonexConnectKind only in the last digit, so a slip in either value makes the
        /// two kinds collide.
        /// </summary>
        private static readonly Guid speakerDeviceKind = new Guid("93C4555E-CB05-4333-8AA1-4E6E1B2117F3");
        private static readonly Guid systemManageKind = new Guid("37A35F94-E594-4229-B584-3F1AE0AB60B8");
        private static readonly Guid siteControllerKind = new Guid("4B6D94BA-F393-4772-BA30-4C37D9C285C8");
        private static readonly Guid siteDesignerImportKind = new Guid("F8BEDD98-7D7C-41FC-9602-3B46FD50BD83");
        private static readonly Guid adminRootNodeKind = new Guid("6AD068B4-E959-4412-BF27-DCE6B3F7A670");
        private static readonly Guid eventHelperKind = new Guid("21CDD084-CFB7-4E06-87E3-B5B43CECE14D");
        private static readonly Guid metadataConfigKind = new Guid("BCB1DEEC-F6E1-4F4B-8EA0-0FAD40F046A5");
        private static readonly Guid secureEntryConfigKind = new Guid("B0C0C98A-BD23-4823-941A-A8AB16108C0B");
        /// <summary>
        /// The online check asks the telemetry host; the setting TELVONEX_ONLINE_CHECK_URL points it
        /// elsewhere (a run on this machine points it here).
        /// </summary>
        private static string OnlineCheckAddress => Environment.GetEnvironmentVariable("TELVONEX_ONLINE_CHECK_URL") ?? "https://dc.services.visualstudio.com/";
        /// <summary>
        /// Filled once by the static constructor; stays null when the embedded resource is absent,
        /// and the speaker node then gets a null icon.
        /// </summary>
        private static Image speakerImage;
        /// <summary>
        /// Shared with the background device data collection: Close cancels it to stop that work,
        /// and Dispose releases it.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Null until InitAdministratorPlugins runs, so ItemNodes returns null in the Smart Client;
        /// Close sets it back to null.
        /// </summary>
        private List<ItemNode> adminItemNodes;
        /// <summary>
        /// Created by InitDeviceDataCollectionAsync; Close writes install states into it only when
        /// it is still set, then clears it.
        /// </summary>
        private DeviceDataCollectionService deviceDataService;
        private SidePanelPlugin playbackSidePanel = null;
        private List<SidePanelPlugin> sidePanelPlugins = new List<SidePanelPlugin>();
        private List<ViewItemToolbarPlugin> viewItemToolbarPlugins = new List<ViewItemToolbarPlugin>();
        private List<ViewItemPlugin> viewItemPlugins = new List<ViewItemPlugin>();
        private List<WorkSpacePlugin> workSpacePlugins = new List<WorkSpacePlugin>();
        private List<WorkSpaceToolbarPlugin> workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin>();
        /// <summary>
        /// Children of the root node; InitAdministratorPlugins replaces this list before the root
        /// node is built, and in the Smart Client it stays empty.
        /// </summary>
        private List<ItemNode> adminItemChildNodes = new List<ItemNode>();
        /// <summary>
        /// These three search lists stay null until their properties are first read, then hold the
        /// factory results.
        /// </summary>
        private List<VideoOS.Platform.Search.SearchAgentPlugin> searchAgentPlugins;
        private List<VideoOS.Platform.Search.SearchUserControlsPlugin> searchUserControlsPlugins;
        private List<VideoOS.Platform.Search.SearchToolbarPlugin> searchToolbarPlugins;
        /// <summary>
        /// False until VerifySpeakerConfiguration sets it; while false, no speaker toolbar or panel
        /// is created and no alarm preview control is returned.
        /// </summary>
        private bool speakerConfigurationVersionCorrect;

        /// <summary>
        /// Runs once per AppDomain before first use of the class, so the icon is read from the
        /// assembly only once.
        /// </summary>
        static CameraAssistantConfigDefinition()
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var streamName = asm.GetName().Name;
            // GetManifestResourceStream returns null when no resource has that name, which the
            // next check turns into a missing icon rather than an error.
            var stream = asm.GetManifestResourceStream(streamName + speakerIconPath);
            if (stream != null)
            {
                // The stream is kept open rather than disposed, as GDI+ needs the source stream to
                // live as long as an Image loaded from it.
                speakerImage = Image.FromStream(stream);
            }
        }

        /// <summary>
        /// Puts the extension's admin entry in the management client's side bar.
        /// </summary>
        public override AdminPlacementHint AdminPlacementHint => AdminPlacementHint.SideBar;

        public override Image Icon => Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16;

        public override Guid Id => Telvonex.OptimizerCommon.Definitions.CameraAssistantPluginId;

        public override Guid SharedNodeId => Telvonex.OptimizerCommon.Definitions.TelvonexSharedNodeId;

        public override string SharedNodeName => Telvonex.OptimizerCommon.Definitions.CommonTelvonexNode;

        /// <summary>
        /// Returns the live list built by InitAdministratorPlugins, or null before that call and
        /// after Close.
        /// </summary>
        public override List<ItemNode> ItemNodes => adminItemNodes;

        public override string Manufacturer
        {
            get
            {
                // Reads the company from the executing assembly's AssemblyCompanyAttribute, so the
                // assembly is expected to carry that attribute for the cast result to be non-null.
                return ((System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(System.Reflection.AssemblyCompanyAttribute),
                    false)).Company;
            }
        }

        public override string Name => Telvonex.OptimizerCommon.Definitions.TelvonexProductName;

        public override List<SidePanelPlugin> SidePanelPlugins => sidePanelPlugins;

        public override string VersionString => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public override List<ViewItemPlugin> ViewItemPlugins => viewItemPlugins;

        public override List<ViewItemToolbarPlugin> ViewItemToolbarPlugins => viewItemToolbarPlugins;

        public override List<WorkSpacePlugin> WorkSpacePlugins => workSpacePlugins;

        public override List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins => workSpaceToolbarPlugins;

        // The search agents, their filter editors and the report button (Telvonex.SearchAgents), made once.
        public override List<VideoOS.Platform.Search.SearchAgentPlugin> SearchAgentPlugins => searchAgentPlugins ??= Telvonex.SearchAgents.SearchAgentFactory.CreateSearchAgentPlugins(false).ToList();
        /// <summary>
        /// Built on first access through ??= and then served from the same list, so every later
        /// read returns the same plugin instances; the search agent list above follows the same
        /// pattern.
        /// </summary>
        public override List<VideoOS.Platform.Search.SearchUserControlsPlugin> SearchUserControlsPlugins => searchUserControlsPlugins ??= Telvonex.SearchAgents.SearchAgentFactory.CreateSearchUserControlsPlugin().ToList();
        public override List<VideoOS.Platform.Search.SearchToolbarPlugin> SearchToolbarPlugins => searchToolbarPlugins ??= Telvonex.SearchAgents.SearchAgentFactory.CreateSearchToolbarPlugin().ToList();


        /// <summary>
        /// Read from the door license handler singleton, which IsSecureEntryIntegrationConnected
        /// initializes in the Smart Client.
        /// </summary>
        public override System.Collections.ObjectModel.Collection<LicenseInformation> PluginLicenseRequest => SecureEntry.Services.License.DoorLicenseHandler.Instance.LicenseRequest;

        /// <summary>
        /// Teardown runs in this order: stop the device state service, cancel the background
        /// collection, save each handler's ACAP install states, close and clear the plugin lists,
        /// then close audio, the browser engine and the system manager. Any exception in this order
        /// is tracked and not rethrown, and it skips every step after it.
        /// </summary>
        [Localizable(false)]
        public override void Close()
        {
            try
            {
                DeviceStateService.Close();
                // Cancelling before the states are saved lets InitDeviceDataCollectionAsync stop
                // at its next check instead of pushing states at the same time.
                cts.Cancel();
                if (deviceDataService != null)
                {
                    try
                    {
                        foreach (IAcapInfoHandler h in GetAcapInfoHandlers())
                        {
                            // Each handler's states are passed in turn into the same service, one
                            // call per handler found in the two node lists.
                            deviceDataService.SetAcapInstallStates(h.GetAcapInstallStates());
                        }
                    }
                    catch (TypeLoadException e) when (e.TypeName.Contains("ServerFaultMIPException"))
                    {
                        // Workaround if the server fault exception type could not be loaded
                        Log.Error("Failed to load type when saving device states: " + e.TypeName);
                    }
                    catch (WebException e)
                    {
                        // Only type-load errors naming that server fault type and web errors are
                        // handled here; any other exception while saving leaves this block and
                        // ends Close at the outer catch.
                        Log.Error("Network error when saving device states: " + e.Message);
                    }

                    // Cleared so that a second Close does not save the states again.
                    deviceDataService = null;
                }

                adminItemNodes = null;
                // Each plugin is closed before its list is cleared, so the platform no longer gets
                // instances that have already been shut down.
                viewItemToolbarPlugins.ForEach(p => p.Close());
                viewItemPlugins.ForEach(p => p.Close());
                sidePanelPlugins.ForEach(p => p.Close());
                workSpaceToolbarPlugins.ForEach(p => p.Close());
                viewItemToolbarPlugins.Clear();
                viewItemPlugins.Clear();
                sidePanelPlugins.Clear();
                workSpaceToolbarPlugins.Clear();
                AudioTargetClientManager.Close();
                WebBrowserEngine.Close();
                // Pairs with SystemManager.Init in Init.
                SystemManager.Release();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Close Plugin Error", ex);
            }
        }

        /// <summary>
        /// After this call, Cancel on the disposed source throws ObjectDisposedException, which
        /// Close would catch and track, skipping the rest of its teardown.
        /// </summary>
        public void Dispose()
        {
            cts.Dispose();
        }

        /// <summary>
        /// Returns a preview control only when the speaker configuration version was found correct
        /// and the alarm or event has an associated audio target; in every other case, including an
        /// exception, the platform receives null.
        /// </summary>
        public override System.Windows.Controls.UserControl GenerateAlarmPreviewWpfUserControl(object alarmOrBaseEvent)
        {
            try
            {
                if (speakerConfigurationVersionCorrect)
                {
                    var wpfUserControl = new AlarmPreviewWpfUserControl(alarmOrBaseEvent);
                    if (wpfUserControl.HasAssociatedAudioTarget)
                    {
                        return wpfUserControl;
                    }
                }
            }
            catch (Exception e)
            {
                // Here exceptions are tracked only while the application is not logged on, unlike
                // Init, which tracks them only when it is logged on.
                if (!EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    Tracker.Instance.TrackException(e);
                }
            }

            return null;
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override System.Windows.Forms.UserControl GenerateUserControl() => base.GenerateUserControl();

        public override void Init()
        {
            try
            {
                // In offline mode the method returns before logging, tracking or any plugin is set
                // up, so every list stays empty and ItemNodes stays null.
                if (EnvironmentManager.Instance.SmartClientInOfflineMode)
                {
                    return;
                }

                Log.Init(new OptimizerLogger(false));
                Log.Info("Init {0} {1}", Name, VersionString);

                // Tracking is set up in its own try block, so a failure there is only logged and
                // the rest of Init still runs.
                try
                {
                    var userService = new XProtectUserService();
                    Tracker.Init("ACA", true);
                    Tracker.Instance.TrackEvent("Session started", "XProtectUserId2", userService.GetUserId());
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to init application tracking", ex);
                }

                try
                {
                    // The module is handed over as a factory lambda, so SystemManager builds it
                    // itself; a failure is tracked and does not stop the plugins from loading.
                    SystemManager.Init(() => new Module(ModuleType.Extension, Telvonex.OptimizerCommon.Settings.CurrentVersion, null, null));
                }
                catch (Exception ex)
                {
                    // We need tracking on the next exception so we do not fail the plugin if system manager is not working
                    Tracker.Instance.TrackError("System Manager Init Error", ex);
                }

                try
                {
                    // Any environment other than Administration or Smart Client gets neither set
                    // of plugins but still reaches the device data collection below.
                    if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administration)
                    {
                        InitAdministratorPlugins();
                    }
                    else if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                    {
                        InitSmartClientPlugins();
                    }
                }
                catch (CommunicationMIPException e)
                {
                    // A communication error while building plugins is logged, and the device data
                    // collection below is still started.
                    Log.Error("Communication error when initializing plugins", e);
                }

                // The task is started but not awaited, so Init returns while the collection keeps
                // running, including its one-minute wait.
                InitDeviceDataCollectionAsync().Track(Tracker.Instance, "Device Diagnostics Collection Error");
            }
            catch (TaskCanceledException)
            {
                // Covers cancellation raised synchronously during Init; it is logged at debug
                // level only.
                Log.Debug("Initialization of plugin module canceled");
            }
            catch (Exception ex)
            {
                // Other failures are tracked when a user is logged on and only logged otherwise.
                if (EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    Tracker.Instance.TrackException(ex);
                }
                else
                {
                    Log.Error("Plugin initialization failed because user is not logged in.", ex);
                }
            }
        }

        /// <summary>
        /// Reports reachability as a string: an empty string when the download succeeds, or when
        /// the server answers with expectedCode, and an error message otherwise. With NotFound
        /// expected, a 404 gives "", a 500 gives the WebException message, and a name lookup
        /// failure gives the exception type name, " - " and its message. The blocking WebClient
        /// call runs on the thread pool.
        /// </summary>
        private async Task<string> CheckNetworkErrorAsync(
            string resource,
            HttpStatusCode expectedCode,
            bool useSystemProxy = true)
        {
            return await Task.Run(() =>
            {
                try
                {
                    var webClient = new WebClient();
                    if (useSystemProxy)
                    {
                        // With useSystemProxy set, requests go through the proxy configured for
                        // the machine; the second attempt in IsOnlineAsync turns this off to try a
                        // direct connection.
                        webClient.Proxy = WebRequest.GetSystemWebProxy();
                    }

                    // The body is discarded; only whether the request completes matters.
                    var _ = webClient.DownloadString(resource);
                    return string.Empty;
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.ProtocolError)
                {
                    // A ProtocolError status means the server did send an HTTP response, so its
                    // status code can be compared with the expected one.
                    var response = (HttpWebResponse)e.Response;
                    if (response.StatusCode == expectedCode)
                    {
                        return string.Empty;
                    }

                    return e.Message;
                }
                catch (Exception e)
                {
                    // Any other failure, such as a timeout, name resolution or proxy error,
                    // becomes the exception type and message, which IsOnlineAsync sends to
                    // tracking.
                    return $"{e.GetType()} - {e.Message}";
                }
            });
        }

        /// <summary>
        /// Runs the DeviceFinder search from the path "/" on the thread pool so the caller can
        /// await it; getPasswords is passed straight to the finder.
        /// </summary>
        private Task<IList<Device>> GetDeviceListAsync(bool getPasswords)
        {
            return Task.Run(() =>
            {
                var deviceFinder = new DeviceFinder(getPasswords, false);
                return deviceFinder.FindAll("/", true);
            });
        }

        /// <summary>
        /// Builds two lists: top-level nodes in adminItemNodes and nodes under the root node in
        /// adminItemChildNodes. Most nodes need the AccessMineNoSecurity feature, and some also
        /// need a 2019 R2 or newer server. The secure entry child node and the secure entry
        /// permission node are always added. Nodes go in a fixed order, and the comment in the
        /// license plate block requires that order.
        /// </summary>
        private void InitAdministratorPlugins()
        {
            var rolePermissionService = new RolePermissionService();

            // The feature check runs once, and its result gates most of the nodes below.
            bool enableTelvonexAdminCategory = rolePermissionService.IsFeatureEnabled(Features.AccessMineNoSecurity);
            adminItemNodes = new List<ItemNode>();
            adminItemChildNodes = new List<ItemNode>();

            // The root node receives adminItemChildNodes while that list is still empty; the child
            // nodes are added to that same list object afterwards.
            adminItemNodes.Add(new ItemNode(
                mineNoToolsKind,
                Guid.Empty,
                Resources.RootNodeName,
                Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16,
                Resources.RootNodeName,
                Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16,
                Category.GeneralSettings,
                false,
                ItemsAllowed.One,
                new RootNodeManager(),
                adminItemChildNodes,
                null,
                null,
                null,
                PlacementHint.LowerPriorityGroup));

            // Both arguments are computed now: DoesRoleSettingsRequireRestart may write role
            // settings on older servers, and GetSecurityActions loads them too.
            adminItemNodes.Add(new ItemNode(
                roleSettingsKind,
                Guid.Empty,
                Resources.RoleSettingsNode,
                Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16,
                Resources.RoleSettingsNode,
                Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16,
                Category.GeneralSettings,
                false,
                ItemsAllowed.One,
                new RoleSettingsManager(DoesRoleSettingsRequireRestart()),
                null,
                GetSecurityActions(),
                null,
                null,
                PlacementHint.LowerPriorityMasterSite));

            if (enableTelvonexAdminCategory)
            {
                // Each child node uses mineNoToolsKind as its parent kind, which places it under
                // the root node built above.
                adminItemChildNodes.Add(new ItemNode(
                        siteDesignerImportKind,
                        mineNoToolsKind,
                        Resources.SiteDesignerImportNode,
                        Resources.Architecture_16x16,
                        Resources.SiteDesignerImportNode,
                        Resources.Architecture_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new SiteDesignerItemManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            if (enableTelvonexAdminCategory)
            {
                adminItemChildNodes.Add(new ItemNode(
                        passwordManagerKind,
                        mineNoToolsKind,
                        Resources.PasswordResetNode,
                        Resources.Key_16x16,
                        Resources.PasswordResetNode,
                        Resources.Key_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new PasswordManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            if (enableTelvonexAdminCategory)
            {
                adminItemChildNodes.Add(new ItemNode(
                        telvonexDeviceKind,
                        mineNoToolsKind,
                        Resources.DeviceAssistantNode,
                        Resources.DeviceAssistant_16x16,
                        Resources.DeviceAssistantNode,
                        Resources.DeviceAssistant_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new CameraAssistantItemManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            // Operator controls needs a 2019 R2 or newer server as well as the feature; its
            // restart flag comes from the feature library service.
            if (enableTelvonexAdminCategory && XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R2))
            {
                adminItemChildNodes.Add(new ItemNode(
                        operatorControlsKind,
                        mineNoToolsKind,
                        Resources.OperatorControlsNode,
                        Resources.OperatorControls_16x16,
                        Resources.OperatorControlsNode,
                        Resources.OperatorControls_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new OperatorControls.OperatorControls(DoesOperatorControlsRequireRestart()),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            if (enableTelvonexAdminCategory)
            {
                adminItemChildNodes.Add(new ItemNode(
                        metadataConfigKind,
                        mineNoToolsKind,
                        Resources.MetadataConfigurationNodeName,
                        Resources.MetadataControlPanel_16x16,
                        Resources.MetadataConfigurationNodeName,
                        Resources.MetadataControlPanel_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new MetadataConfigurationItemManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            // Not gated by the feature check, so every user who reaches this code sees the secure
            // entry configuration node.
            adminItemChildNodes.Add(new ItemNode(
                    secureEntryConfigKind,
                    mineNoToolsKind,
                    Resources.SecureEntryConfigurationNodeName,
                    Resources.AudioEdgeSiteIcon,
                    Resources.SecureEntryConfigurationNodeName,
                    Resources.AudioEdgeSiteIcon,
                    Category.GeneralSettings,
                    false,
                    ItemsAllowed.One,
                    new SecureEntry.Management.SecureEntryItemManager(),
                    null,
                    null,
                    null,
                    null,
                    PlacementHint.LowerPriorityGroup));

            // One object supplies this node's kind, its item manager and its security actions; the
            // node allows many items and is placed for all sites.
            var SecureEntryPermissionItemCollection = new Telvonex.OptimizerCommon.RoleSettings.SecureEntry.SecureEntryPermissionItemManager();
            adminItemNodes.Add(new ItemNode(
                    SecureEntryPermissionItemCollection.ItemKind,
                    Guid.Empty,
                    Resources.SecureEntryConfigurationNodeName,
                    Resources.AudioEdgeSiteIcon,
                    Resources.SecureEntryConfigurationNodeName,
                    Resources.AudioEdgeSiteIcon,
                    Category.GeneralSettings,
                    false,
                    ItemsAllowed.Many,
                    SecureEntryPermissionItemCollection,
                    null,
                    SecureEntryPermissionItemCollection.SecurityActions,
                    null,
                    null,
                    PlacementHint.LowerPriorityAllSite));

            // This kind of node is also reachable by users who cannot use the Telvonex admin category,
            // as long as they can see at least one LP list, and only on 2019 R2 servers or newer.
            if ((enableTelvonexAdminCategory || HasAccessToAnyLicensePlateLists()) && XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R2))
            {
                //Telvonex Device category have to be created before LP List management creates the category.
                //-->Configuration API is not public. So the request needs to be done sequentially such as this.

                adminItemChildNodes.Add(new ItemNode(
                        lpListManagerKind,
                        mineNoToolsKind,
                        Resources.LpListsNode,
                        Resources.license_plate,
                        Resources.LpListsNode,
                        Resources.license_plate,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new LicensePlateListManagement(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));

                // Here the kind and actions come from the permission collection, while a separate
                // LicensePlateSitePermissionManager acts as the item manager.
                IPermissionItemCollection LpPermissionItemCollection = new Telvonex.OptimizerCommon.Administration.ListManagement.LpSitePermissionItemCollection();
                adminItemNodes.Add(new ItemNode(
                    LpPermissionItemCollection.ItemKind,
                    Guid.Empty,
                    Resources.LpListsNode,
                    Resources.license_plate,
                    Resources.LpListsNode,
                    Resources.license_plate,
                    Category.GeneralSettings,
                    false,
                    ItemsAllowed.Many,
                    new LicensePlateSitePermissionManager(),
                    null,
                    LpPermissionItemCollection.Actions.ToList(),
                    null,
                    null,
                    PlacementHint.LowerPriorityAllSite));
            }

            if (enableTelvonexAdminCategory)
            {
                adminItemChildNodes.Add(new ItemNode(
                        systemManageKind,
                        mineNoToolsKind,
                        Resources.SystemOverviewNode,
                        Resources.SystemOverview_16x16,
                        Resources.SystemOverviewNode,
                        Resources.SystemOverview_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new SystemOverviewItemManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            if (enableTelvonexAdminCategory)
            {
                // speakerImage may be null when the icon resource was not found; the restart check
                // may write audio configuration and user settings on servers older than 2020 R2.
                adminItemChildNodes.Add(new ItemNode(
                        speakerDeviceKind,
                        mineNoToolsKind,
                        Resources.SpeakerManagerNode,
                        speakerImage,
                        Resources.SpeakerManagerNode,
                        speakerImage,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new SpeakerItemManager(DoesSpeakerManagerRequireRestart()),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriorityGroup));
            }

            if (enableTelvonexAdminCategory && XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R2))
            {
                var roleSettingService = new RolePermissionService();
                // The call repeats the check already held in enableTelvonexAdminCategory, so the
                // result always matches it.
                if (roleSettingService.IsFeatureEnabled(Features.AccessMineNoSecurity))
                {
                    // Added at the top level with an empty parent kind, so it appears beside the
                    // root node rather than under it.
                    adminItemNodes.Add(new ItemNode(
                        actionManagerKind,
                        Guid.Empty,
                        Resources.ActionsNode,
                        Resources.TelvonexActions_16x16,
                        Resources.ActionsNode,
                        Resources.TelvonexActions_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new ActionManager.ActionManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriority));
                }
            }

            if (enableTelvonexAdminCategory)
            {
                // Repeats the same feature check as the block above, so it always agrees with
                // enableTelvonexAdminCategory.
                var roleSettingService = new RolePermissionService();
                if (roleSettingService.IsFeatureEnabled(Features.AccessMineNoSecurity))
                {
                    adminItemNodes.Add(new ItemNode(
                        eventHelperKind,
                        Guid.Empty,
                        Resources.EventHelperNode,
                        Resources.TelvonexEvents_16x16,
                        Resources.EventHelperNode,
                        Resources.TelvonexEvents_16x16,
                        Category.GeneralSettings,
                        false,
                        ItemsAllowed.One,
                        new EventHelperItemManager(),
                        null,
                        null,
                        null,
                        null,
                        PlacementHint.LowerPriority));
                }
            }
        }

        /// <summary>
        /// Loads the role settings and asks for the security actions with the opposite of
        /// EnableRoleSettings: enabled settings pass false, disabled settings pass true.
        /// </summary>
        private List<SecurityAction> GetSecurityActions()
        {
            RoleSettingService roleSettingService = new RoleSettingService();
            RoleSettingConfiguration roleSettingsConfig = roleSettingService.Load();

            List<SecurityAction> actions = null;
            IRolePermissionService rolePermissionService = new RolePermissionService();

            // Make sure to create all security actions during first load
            if (roleSettingsConfig.EnableRoleSettings)
            {
                actions = rolePermissionService.GetSecurityActions(false);
            }
            else
            {
                actions = rolePermissionService.GetSecurityActions(true);
            }

            return actions;
        }

        /// <summary>
        /// True when the list service returns at least one list for GetLists(true); any exception
        /// gives false. Item-store service errors are only logged, while other errors are also
        /// tracked.
        /// </summary>
        private bool HasAccessToAnyLicensePlateLists()
        {
            try
            {
                var service = new AlpvListService();
                return service.GetLists(true).Any();
            }
            catch (MilestoneItemStoreServiceException e)
            {
                Log.Error("Failed to check if user has access to LP lists. " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("LP List Access Check Failed", e);
                return false;
            }
        }

        /// <summary>
        /// The answer comes entirely from FeatureLibraryService.RestartRequired; any exception from
        /// it reaches InitAdministratorPlugins.
        /// </summary>
        private bool DoesOperatorControlsRequireRestart()
        {
            var libraryService = new FeatureLibraryService();
            return libraryService.RestartRequired();
        }

        /// <summary>
        /// On servers 2020 R2 or newer this returns false without touching storage. On older
        /// servers it probes whether the audio configuration and the user settings can be written,
        /// and it returns true if either write fails. An unexpected error is tracked, and the
        /// result keeps whatever value it had reached.
        /// </summary>
        private bool DoesSpeakerManagerRequireRestart()
        {
            var result = false;
            try
            {
                if (!XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2020R2))
                {
                    var service = new AudioConfigurationService();
                    var config = service.Load();
                    // Only an empty folder-to-group map triggers the write test; once the test has
                    // stored a group, later runs skip it.
                    if (config.FolderToAudioGroupMap.Count == 0)
                    {
                        try
                        {
                            // Cannot add a group in the new software during run time... So restart is needed.
                            service.Save(config);
                            // The group added under a new Guid key is saved for real, so the probe
                            // leaves one empty AudioGroup in the stored configuration.
                            config.FolderToAudioGroupMap.Add(Guid.NewGuid(), new AudioGroup());
                            service.Save(config);
                        }
                        catch (Exception)
                        {
                            // If the custom admin is not able to add audio groups, we need restart for Zone Manager to work
                            result = true;
                        }

                    }

                    // Runs whenever the server is older than 2020 R2, whether or not the audio map
                    // was empty.
                    try
                    {
                        TryToSaveDummyUserToUserSettings();
                    }
                    catch (Exception)
                    {
                        // If the user settings cannot be saved, the intro pages will show everytime
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Failed to check if restart is required", e);
            }

            return result;
        }

        /// <summary>
        /// On servers older than 2020 R2 with role settings not yet enabled, saves the loaded
        /// configuration unchanged and then again with WriteTest set; any failure in those saves
        /// means a restart is needed. Already enabled settings, or a newer server, give false
        /// without writing.
        /// </summary>
        private bool DoesRoleSettingsRequireRestart()
        {
            var result = false;
            try
            {
                //Role Settings requires restart in pre 2020 R2 to make registered Telvonex admin plugins visible.
                if (!XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2020R2))
                {
                    var service = new RoleSettingService();
                    var roleSettingsConfig = service.Load();

                    if (!roleSettingsConfig.EnableRoleSettings)
                    {
                        try
                        {
                            service.Save(roleSettingsConfig);
                            roleSettingsConfig.WriteTest = true;
                            service.Save(roleSettingsConfig);
                        }
                        catch (Exception)
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Failed to check if restart is required", e);
            }
            return result;
        }

        /// <summary>
        /// Reads the settings kept under a fixed placeholder user name, sets ShownAllIntroPages and
        /// writes them back. Any exception goes to DoesSpeakerManagerRequireRestart, which treats
        /// it as a restart being needed.
        /// </summary>
        private void TryToSaveDummyUserToUserSettings()
        {
            // Trying to save dummy user settings to see if restart is needed
            var service = new SpeakerManagerUserSettingService("This is a dummy user");
            var settings = service.GetUserSettings();
            settings.ShownAllIntroPages = true;
            service.SetUserSettings(settings);
        }

        /// <summary>
        /// Pushes the stored ACAP install states to the item managers right away. In Administration
        /// only, and only with permission and an internet connection, it then waits a minute,
        /// collects data for every device without passwords and pushes the refreshed states. The
        /// delay is not tied to cts, so a Close during that minute is noticed only when the minute
        /// ends.
        /// </summary>
        private async Task InitDeviceDataCollectionAsync()
        {
            deviceDataService = new DeviceDataCollectionService();
            var stateList = deviceDataService.GetAcapInstallStates();
            // In the Smart Client both node lists hold no managers, so GetAcapInfoHandlers is
            // empty and this does nothing.
            GetAcapInfoHandlers().ForEach(a => a.SetAcapInstallStates(stateList));

            if (EnvironmentManager.Instance.EnvironmentType != EnvironmentType.Administration)
            {
                return;
            }

            // Without the needed permissions the collection stops here, after the stored states
            // were already handed out.
            if (!deviceDataService.CheckPermissions()) return;

            // IsOnlineAsync tries with the system proxy and then directly, so a false result means
            // both attempts failed.
            var online = await IsOnlineAsync();
            if (!online)
            {
                Log.Info("No Internet connection detected");
                return;
            }

            await Task.Delay(TimeSpan.FromMinutes(1));

            if (cts.IsCancellationRequested)
            {
                return;
            }

            IList<Device> deviceList = await GetDeviceListAsync(getPasswords: false);
            // The token lets Close stop a collection that is in progress.
            await deviceDataService.StartAsync(deviceList, cts.Token);
            Log.Info("Device data collection finished successfully");

            // After a Close, states are not pushed again here, because Close writes them itself.
            if (cts.IsCancellationRequested) return;

            stateList = deviceDataService.GetAcapInstallStates();
            GetAcapInfoHandlers().ForEach(a => a.SetAcapInstallStates(stateList));
        }

        /// <summary>
        /// Each feature is set up in its own try block, so a failure in one still lets the others
        /// load. The steps are the speaker toolbar and panels, the web view, the license plate list
        /// toolbar and secure entry cardholder management. Theme resources are registered last,
        /// outside any try block.
        /// </summary>
        private void InitSmartClientPlugins()
        {
            var rolePermission = new RolePermissionService();
            // Bound to the master site's server id and used below only for the admin check that
            // gates the license plate toolbar.
            var userConfigurationService = new UserConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);

            // Check if the user has speaker manager.
            var hasSpeakerManager = rolePermission.IsFeatureEnabled(Features.OperatorControlsSpeakerControls);
            if (hasSpeakerManager)
            {
                // Speaker features need a 2016 R3 or newer server; on older servers this is logged
                // and the speaker step is skipped.
                if (!XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2016R3))
                {
                    Log.Error("Speaker Manager requires XProtect 2016 R3 or later");
                }
                else
                {
                    try
                    {
                        // This sets speakerConfigurationVersionCorrect, and only a true result
                        // creates the speaker toolbar and panels.
                        VerifySpeakerConfiguration();
                        if (speakerConfigurationVersionCorrect)
                        {
                            InitSpeakerToolbarPlugin();
                            InitSpeakerPanelPlugins();
                        }
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackError("Init Speaker Manager UI", ex);
                    }
                }
            }
            try
            {
                if (rolePermission.IsFeatureEnabled(Features.WebViewView))
                {
                    viewItemPlugins.Add(new TelvonexWebViewItemPlugin());
                }
            }
            catch (MethodAccessException e)
            {
                Log.Error("Could not get XProtect User id for Webview", e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Init Web View Plugin", ex);
            }

            // The && evaluates left to right, so on servers older than 2019 R2 no lists are
            // queried, and admins get the toolbar without a list lookup.
            try
            {
                // INFO: we need to init the LP Manager SL plugins because it does not require a reload
                if (XProtectVersionService.IsSameOrNewerServerVersion(XProtectVersions.Version2019R2) &&
                    (userConfigurationService.IsAdmin() || HasAccessToAnyLicensePlateLists()))
                {
                    workSpaceToolbarPlugins.Add(new LpListToolbarPlugin());
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Init LP List Manager Plugin", ex);
            }

            try
            {
                // The permission is checked only when at least one door is activated; the same
                // check initializes the license handler that PluginLicenseRequest reads.
                if (IsSecureEntryIntegrationConnected() && HasSecureEntryAccessManagementPermission())
                {
                    viewItemPlugins.Add(new CardholderManagementViewItemPlugin());
                    workSpacePlugins.Add(new CardholderManagementWorkSpacePlugin());
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Init Secure Entry Cardholder Management Plugin", ex);
            }

            // Runs even when every feature above was skipped; an exception here goes to the catch
            // in Init.
            foreach (var themeResource in GlobalThemeResources.List)
            {
                ThemeHandler.Instance.RegisterThemedResource(themeResource);
            }
        }

        /// <summary>
        /// Times the whole setup with a tracker measure that the finally block always stops. It
        /// then sorts each failure by type, so it is ignored, logged or tracked.
        /// </summary>
        [Localizable(false)]
        private void InitSpeakerPanelPlugins()
        {
            var measure = Tracker.Instance.StartMeasureOperation("Init Speaker Panel Plugins");
            try
            {
                try
                {
                    List<IAudioTarget> sidePanelSpeakers = SpeakerHelper.GetSidePanelSpeakers();
                    // Created only when the field is still null; it is not added to
                    // sidePanelPlugins here.
                    if (playbackSidePanel == null) playbackSidePanel = new SpeakerListSidePanelPlugin(sidePanelSpeakers);
                    // With no side panel speakers, no side panel plugin is added.
                    if (sidePanelSpeakers.Any())
                    {
                        sidePanelPlugins.Add(new SpeakerListSidePanelPlugin(sidePanelSpeakers));
                    }
                }
                catch (TypeLoadException tle)
                {
                    // The first server item's ProductName goes into the log; with no server item
                    // or no such property, the message ends with an empty product.
                    var serverItem = Configuration.Instance.GetItemsByKind(Kind.Server).FirstOrDefault();
                    KeyValuePair<string, string>? product = serverItem?.Properties.FirstOrDefault(p => p.Key == "ProductName");
                    Log.Error("Failed to init speaker panel: " + tle.Message + ". Product: " + product?.Value);
                }
                catch (SerializationException ex) when (ex.Message.Contains("CameraAssistantExtension.AudioEdge"))
                {
                    // Only serialization errors whose message names that namespace are handled
                    // here; others fall through to the general catch.
                    Log.Error("Audio Edge configuration exist in database with old namespace.", ex);
                }
                catch (MilestoneItemStoreServiceException e)
                {
                    Log.Error("Error when fetching Audio Edge zones from database.", e);
                }
                catch (Exception e)
                {
                    // Only the first inner exception is taken, so that the type checks below apply
                    // to the real cause.
                    if (e is AggregateException aggregateException && aggregateException.InnerException != null)
                    {
                        // If using inital display the exceptions from InitDisplayAsync are wrapped into a AggregateException, unwrap that
                        e = aggregateException.InnerException;
                    }

                    // Cancelled tasks are ignored without logging, communication and API errors
                    // and incompatible versions are only logged, and anything else is tracked.
                    if (e is TaskCanceledException)
                    {
                        // Ignore TaskCanceledException, can be thrown during async MIP calls if XPRES loads the AR configuration at the same time
                    }
                    else if (e is MIPException || e is HttpRequestException || e is SocketException)
                    {
                        Log.Error("Communication or API error when trying to init SpeakerListSidePanelPlugin.", e);
                    }
                    else if (e is IncompatibleVersionException)
                    {
                        Log.Error("Incompatible AAMP configuration.", e);
                    }
                    else
                    {
                        Tracker.Instance.TrackException(e, "Failed to init SpeakerListSidePanelPlugin");
                    }
                }
            }
            finally
            {
                Tracker.Instance.StopMeasureOperation(measure);
            }
        }

        /// <summary>
        /// A failing constructor is tracked, and the toolbar list is left without the speaker
        /// toolbar.
        /// </summary>
        private void InitSpeakerToolbarPlugin()
        {
            try
            {
                viewItemToolbarPlugins.Add(new SpeakerToolbarPlugin());
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Failed to init SpeakerToolbarPlugin");
            }
        }

        /// <summary>
        /// On an exception the flag keeps its earlier value, false at first, so speaker features
        /// stay off and no notice is sent.
        /// </summary>
        private void VerifySpeakerConfiguration()
        {
            try
            {
                var service = new AudioConfigurationService();
                speakerConfigurationVersionCorrect = service.IsConfigurationVersionCorrect();
                if (!speakerConfigurationVersionCorrect)
                {
                    // Tells the Smart Client user that speaker management is disabled because the
                    // configuration is outdated.
                    SendIncorrectConfigurationVersionNotice();
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        /// <summary>
        /// Collects item managers that implement IAcapInfoHandler from both node lists, top-level
        /// first and then the children. It treats a null list as empty, and null entries are
        /// tracked and then removed, so callers always get a list with no null entries.
        /// </summary>
        private List<IAcapInfoHandler> GetAcapInfoHandlers()
        {
            var result = new List<IAcapInfoHandler>();

            if (adminItemNodes != null)
            {
                // The filter keeps only managers that pass the is test, so each `as` below
                // converts an instance already known to be an IAcapInfoHandler.
                foreach (var node in adminItemNodes.Where(n => n.ItemManager is IAcapInfoHandler))
                {
                    result.Add(node.ItemManager as IAcapInfoHandler);
                }
            }

            if (adminItemChildNodes != null)
            {
                foreach (var node in adminItemChildNodes.Where(n => n.ItemManager is IAcapInfoHandler))
                {
                    result.Add(node.ItemManager as IAcapInfoHandler);
                }
            }

            // Workaround when items with same Id, and type ic added to adminItem nodes but not to child nodes. resulting in a null in the list
            if (result.Any(a => a == null))
            {
                // Null entries are reported once to tracking, then dropped so that the callers'
                // ForEach and foreach loops can call handlers without null checks.
                Tracker.Instance.TrackError("AcapInfoHandler Is Null");
                result.RemoveAll(a => a == null);
            }

            return result;
        }

        /// <summary>
        /// Counts the machine as online when either attempt reaches the check address, or gets
        /// NotFound from it. The system proxy is tried first, then a direct connection, and only
        /// the second error message is tracked.
        /// </summary>
        [Localizable(false)]
        private async Task<bool> IsOnlineAsync()
        {
            var errorMessage = await CheckNetworkErrorAsync(
                    OnlineCheckAddress,
                    HttpStatusCode.NotFound);

            if (string.IsNullOrEmpty(errorMessage))
            {
                return true;
            }

            errorMessage = await CheckNetworkErrorAsync(
                    OnlineCheckAddress,
                    HttpStatusCode.NotFound,
                    useSystemProxy: false);

            if (string.IsNullOrEmpty(errorMessage))
            {
                return true;
            }

            Tracker.Instance.TrackEvent("Online Check Failed", "ErrorMessage", errorMessage);
            return false;
        }

        /// <summary>
        /// An informational, closable message at normal priority; each call creates a new object
        /// for MessageId, so every notice has its own id.
        /// </summary>
        private void SendIncorrectConfigurationVersionNotice()
        {
            var messageData = new SmartClientMessageData
            {
                MessageId = new object(),
                MessageType = SmartClientMessageDataType.Information,
                Priority = SmartClientMessageDataPriority.Normal,
                Message = Resources.OldConfigurationText + " " + Resources.SpeakerManagerDisabled,
                IsClosable = true
            };
            // The command name string tells the Smart Client to show messageData in its message
            // area.
            var smcMessage = new Message("SmartClient.SmartClientMessageCommand", messageData);
            EnvironmentManager.Instance.SendMessage(smcMessage);
        }

        /// <summary>
        /// Initializes the door license handler singleton with a new license manager on each call,
        /// then reports whether at least one door is activated; zero doors means not connected.
        /// </summary>
        private bool IsSecureEntryIntegrationConnected()
        {
            var xprotectLicenseManager = new SecureEntry.Services.License.XProtectLicenseManager();
            SecureEntry.Services.License.DoorLicenseHandler.Instance.Init(xprotectLicenseManager);
            return SecureEntry.Services.License.DoorLicenseHandler.Instance.ActivatedDoorCount > 0;
        }

        /// <summary>
        /// True only when the cardholder read/write permission item is granted; null is passed as
        /// the second argument.
        /// </summary>
        private bool HasSecureEntryAccessManagementPermission()
        {
            var securityService = new Telvonex.OptimizerCommon.RoleSettings.SecureEntry.SecureEntryPermissionItemManager();
            return securityService.IsGranted(Telvonex.OptimizerCommon.RoleSettings.SecureEntry.SecureEntryPermissionItemManager.CardholdersRWPermissionItemId, null);
        }
    }
}
