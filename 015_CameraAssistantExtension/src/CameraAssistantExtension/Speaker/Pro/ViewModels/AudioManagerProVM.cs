/*
 * Drives an audio-management panel for an AAMP server. On construction, or when asked,
 * RefreshAsync looks up the first configured AAMP hardware item and picks a VMS speaker to send
 * driver commands through. It then checks API compatibility, updates audio files and visual
 * profiles, fetches all targets, stores them as zones and builds a site tree with two group nodes.
 * Selecting a tree node sets SelectedView to either a web view of the site or a zone view.
 * Failures are mapped to one of five preset InfoViewVM screens. The add, edit and delete overlays
 * re-run the refresh on success, and each refresh starts by clearing all previous state.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioProConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Properties;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService.Json;
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using Telvonex.WebBrowser;
using CameraAssistantExtension.Speaker.Common.Base;
using CameraAssistantExtension.Speaker.Pro.Models;
using CameraAssistantExtension.Speaker.Pro.Services;
using CameraAssistantExtension.Speaker.Pro.ViewModels.ServerManagement;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Input;
using VideoOS.ConfigurationAPI;
using Resources = CameraAssistantExtension.Properties.Resources;

namespace CameraAssistantExtension.Speaker.Pro.ViewModels
{
    internal class AudioManagerProVM : ObservableObject
    {
        /// <summary>
        /// The error screens are built once and reused; SetErrorView overwrites their ErrorDetails
        /// each time, so only the latest failure's details are kept on a given screen.
        /// </summary>
        private readonly InfoViewVM genericErrorView;
        private readonly InfoViewVM notConfiguredErrorView;
        private readonly InfoViewVM connectionErrorView;
        private readonly InfoViewVM webBrowserErrorView;
        private readonly InfoViewVM incompatibleServerVersionErrorView;

        /// <summary>
        /// Shared store: RefreshAsync replaces its Zones, and GetVmsSpeakerForDriverCommunication
        /// reads its Sites to find the speaker used for driver commands.
        /// </summary>
        private readonly IAudioProConfigurationService audioProConfigService = new AudioProConfigurationService();
        /// <summary>
        /// One web view instance is reused for every selection of the site node, rather than being
        /// recreated on each click.
        /// </summary>
        private readonly WebViewVM webViewVM = new WebViewVM();
        private object selectedView;
        private OverlayVM overlayVM;
        private ConfigurationItem aampHardware;
        private AampServerModel site;
        /// <summary>
        /// Starts as true so the panel reads as loading from the moment it is created, before the
        /// constructor's refresh has run.
        /// </summary>
        private bool isLoading = true;

        public event EventHandler<AudioManagementModeRequestArgs> OnAudioManagementModeRequest;

        public ObservableCollection<NavTreeViewItemModel> Targets { get; } = new ObservableCollection<NavTreeViewItemModel>();

        public AudioManagerProVM()
        {
            // The error views must exist before RefreshAsync is started below, because the
            // synchronous part of that refresh can already assign one of them to SelectedView.
            genericErrorView = new InfoViewVM(
                Telvonex.OptimizerCommon.Properties.Resources.ErrorDefaultTitle,
                Telvonex.OptimizerCommon.Properties.Resources.ErrorDefaultDescription,
                AudioProErrorTypes.Unknown
            );

            // StartAddServerCommand builds a new command on every access, so this screen holds its
            // own instance, captured here.
            notConfiguredErrorView = new InfoViewVM(
                Resources.AudioProErrorNotConfiguredTitle,
                Resources.AudioProErrorNotConfiguredDescription,
                AudioProErrorTypes.NotConfigured,
                StartAddServerCommand,
                Resources.Connect,
                Icons.Link
            );

            connectionErrorView = new InfoViewVM(
                Resources.AudioProErrorConnectionTitle,
                Resources.AudioProErrorConnectionDescription,
                AudioProErrorTypes.ConnectionError,
                StartEditServerCommand,
                Resources.AudioProServerEditServerBtn,
                Icons.Edit
            );

            webBrowserErrorView = new InfoViewVM(
                Resources.AudioProErrorWebBrowserTitle,
                Resources.WebBrowserRelaunchError,
                AudioProErrorTypes.Browser
            );

            incompatibleServerVersionErrorView = new InfoViewVM(
                Resources.AudioProErrorConnectionTitle,
                Resources.AudioProErrorIncompatibleServerVersionDescription,
                AudioProErrorTypes.ConnectionError
            );

            // Fire-and-forget: the refresh runs synchronously up to its first await inside the
            // constructor, then finishes later; Track reports its outcome.
            RefreshAsync().Track(Tracker.Instance, "Update Pro Configuration");
        }

        public OverlayVM OverlayVM
        {
            get => overlayVM;
            set => SetProperty(ref overlayVM, value);
        }

        public object SelectedView
        {
            get => selectedView;
            set => SetProperty(ref selectedView, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public AampServerModel Site
        {
            get => site;
            set => SetProperty(ref site, value);
        }

        /// <summary>
        /// Every access creates a new command; it raises OnAudioManagementModeRequest with the Pro
        /// mode, and any exception thrown by a handler is tracked instead of propagating.
        /// </summary>
        public ICommand RequestAudioManagementModePrompt =>
            new RelayCommand(() =>
            {
                try
                {
                    OnAudioManagementModeRequest?.Invoke(this, new AudioManagementModeRequestArgs(AudioManagementMode.Pro));
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Switch Mode Confirm Failed");
                }
            });

        /// <summary>
        /// RefreshAsync already routes its own failures to HandleException, so this catch only sees
        /// exceptions that escape that handling.
        /// </summary>
        public ICommand RefreshTreeCommand =>
            new AsyncRelayCommand(async () =>
            {
                try
                {
                    await RefreshAsync();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Refresh Tree Failed");
                }
            });

        /// <summary>
        /// Parameters that are not NavTreeViewItemModel instances are ignored silently.
        /// </summary>
        public ICommand SelectViewCommand =>
            new RelayCommand<object>(param =>
            {
                try
                {
                    if (param is NavTreeViewItemModel treeItem)
                    {
                        SelectView(treeItem);
                    }
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });

        /// <summary>
        /// Opens an empty server form; on success the refresh runs, and since RefreshAsync sets
        /// OverlayVM to null first, the overlay closes.
        /// </summary>
        public ICommand StartAddServerCommand =>
            new RelayCommand(() =>
            {
                try
                {
                    var serverForm = new ManagementOverlayVM();
                    serverForm.Success += (s, e) => RefreshAsync().Track(Tracker.Instance, "Refresh Audio Manager Pro");
                    serverForm.InitForm();
                    OverlayVM = serverForm;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });

        /// <summary>
        /// Prefills the form from Site; when Site is null, dereferencing it throws inside the try
        /// and the exception is only tracked, leaving no overlay open.
        /// </summary>
        public ICommand StartEditServerCommand =>
            new RelayCommand(() =>
            {
                try
                {
                    var serverForm = new ManagementOverlayVM();
                    serverForm.Success += (s, e) => RefreshAsync().Track(Tracker.Instance, "Refresh Audio Manager Pro");
                    serverForm.InitForm(Site.Id, Site.Username, Site.ConnectionAddress, Site.PublicKey);
                    OverlayVM = serverForm;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });

        /// <summary>
        /// Shows a removal confirmation for the current Site; its success also triggers a full
        /// refresh that clears the overlay.
        /// </summary>
        public ICommand StartDeleteServerCommand =>
            new RelayCommand(() =>
            {
                try
                {
                    var serverForm = new ConfirmOverlayVM()
                    {
                        Title = Resources.AudioProServerRemovePromptTitle,
                        Show = true,
                        Message = Resources.AudioProServerRemovePromptDescription
                    };
                    serverForm.Success += (s, e) => RefreshAsync().Track(Tracker.Instance, "Refresh Audio Manager Pro");
                    serverForm.InitForm(Site);
                    OverlayVM = serverForm;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });

        /// <summary>
        /// Only AudioProTreeViewItemModel items with a Site, Destination, Device or PhysicalZone
        /// type change SelectedView; any other item or type leaves the current view as it is.
        /// </summary>
        public void SelectView(NavTreeViewItemModel treeItem)
        {
            if (treeItem is AudioProTreeViewItemModel audioProTreeItem)
            {
                switch (audioProTreeItem.Type)
                {
                    case AudioProTargetTypes.Site:
                        try
                        {
                            // SelectedView is set before LoadPage, so if loading throws,
                            // HandleException replaces the web view with an error screen; for
                            // example, a CefRelaunchException leads to webBrowserErrorView.
                            SelectedView = webViewVM;
                            webViewVM.LoadPage(Site.ConnectionAddress.AbsoluteUri, Site.PublicKey);
                        }
                        catch (Exception ex)
                        {
                            HandleException(ex);
                        }
                        break;
                    case AudioProTargetTypes.Destination:
                    case AudioProTargetTypes.Device:
                    case AudioProTargetTypes.PhysicalZone:
                        // A new zone view is built on each selection, so no state carries over
                        // between zones.
                        SelectedView = new SelectedZoneVM(audioProTreeItem);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds everything from the VMS configuration and the AAMP server. Every exit path
        /// leaves SelectedView set to the site web view or an error screen, except a not-configured
        /// system, which shows the setup prompt.
        /// </summary>
        private async Task RefreshAsync()
        {
            // The reset happens before the try block, so a failed refresh never leaves the
            // previous tree, site or overlay visible.
            IsLoading = true;
            OverlayVM = null;
            SelectedView = null;
            Site = null;
            Targets.Clear();

            try
            {
                // Only the first AAMP hardware item is used; any others are ignored.
                ConfigurationItem hardware = ZoneHelper.GetAampHardwareItems().FirstOrDefault();

                if (hardware is null)
                {
                    Log.Debug("Could not find a configured Audio Manager Pro connection");
                    SelectedView = notConfiguredErrorView;
                    return;
                }

                var zones = new List<AudioProZone>();

                // Update global stored models
                aampHardware = hardware;
                // Site must be assigned here, before the checks below, because the edit command on
                // the connection error screen reads Site.
                Site = new AampServerModel(aampHardware);

                // Throws InvalidOperationException when the site has no speakers; that reaches the
                // final branch of HandleException, which tracks it and shows the generic screen.
                var speakerId = GetVmsSpeakerForDriverCommunication(Site.Id);
                var speaker = VideoOS.Platform.Configuration.Instance.GetItem(speakerId, VideoOS.Platform.Kind.Speaker);

                // Both conditions must hold: the hardware must be enabled and the chosen speaker
                // must resolve in the VMS configuration. Either failure shows the generic screen
                // with a hardware-specific detail.
                if (aampHardware?.EnableProperty?.Enabled != true || speaker == null)
                {
                    Log.Error("Could not connect to AAMP due to problems with the dedicated VMS hardware");
                    SetErrorView(genericErrorView, Resources.AampHardwareError);
                    return;
                }

                // All AAMP requests from here on travel as driver commands addressed to the chosen
                // speaker's FQID.
                var aampConfigHelperService = new AampConfigHelperService(new DriverCommandSender(speaker.FQID), audioProConfigService);

                var serverInfoResult = await aampConfigHelperService.GetServerInfoAsync();
                var serverInfoIsCompatible = serverInfoResult.IsCompatible;
                var serverInfo = serverInfoResult.ServerInfo;

                // The detail names the client API version and the server's supported versions
                // joined by " | ", for example a client version followed by "1 | 2".
                if (!serverInfoIsCompatible)
                {
                    var errorDetails = string.Format(Resources.AudioProIncompatibleServerVersionDetails, AampApiService.AudioProApiVersion, string.Join(" | ", serverInfo.ApiVersions));
                    Log.Error($"Incompatible AAMP API version. {errorDetails}");
                    SetErrorView(incompatibleServerVersionErrorView, errorDetails);
                    return;
                }

                // Audio files and visual profiles are updated one after the other, both before
                // targets are fetched; a failure in either skips the tree build.
                await aampConfigHelperService.UpdateAudioFilesAsync(Site);
                await aampConfigHelperService.UpdateVisualProfilesAsync(Site);

                // Get Targets
                List<TargetDto> allTargets = await aampConfigHelperService.GetAllTargetsAsync();

                // Create the site node 
                var siteName = string.IsNullOrEmpty(serverInfo.SiteName) ? aampHardware.DisplayName : serverInfo.SiteName;
                // The server's site name is preferred, with the hardware's display name used when
                // the server reports none.
                var siteNode = ZoneHelper.GetPopulatedAudioProSiteTarget(allTargets, siteName);

                // Save all targets to Store
                zones.AddRange(ZoneHelper.CreateZoneListForStore(siteNode, Site.Id));

                // The stored zone list is replaced outright, not merged with the previous one.
                audioProConfigService.Zones = zones;

                // Create the tree view root item 
                var rootNode = new AudioProTreeViewItemModel(siteNode, null) { IsExpanded = true };

                // Create categorized Group Nodes
                var destinationGroupNode = ZoneHelper.GetGroupNodeOfType(rootNode, AudioProTargetTypes.Destination, Resources.AudioProDestinations);
                // The group nodes are built from rootNode, which still holds the site's flat
                // children; this has to happen before those children are cleared on the next step.
                var zoneGroupNode = ZoneHelper.GetGroupNodeOfType(rootNode, AudioProTargetTypes.PhysicalZone, Resources.AudioProZones);

                // Clear the server node's raw flat children so they don't show twice
                siteNode.Children.Clear();

                // A second tree item is built from the now childless siteNode, so the displayed
                // root holds only the two group nodes.
                var displayedRoot = new AudioProTreeViewItemModel(siteNode, null)
                {
                    IsExpanded = true,
                    IsSelected = true
                };

                displayedRoot.Children.Add(destinationGroupNode);
                displayedRoot.Children.Add(zoneGroupNode);

                // Populate the UI TreeView
                Targets.Add(displayedRoot);

                // Selecting the root loads the site's web page as the initial view.
                SelectView(displayedRoot);

                // Counts use the raw target type strings; a target whose type matches none of the
                // three strings is counted in none of them.
                var hierarchyMetrics = new Dictionary<string, double>
                {
                    { "PhysicalZonesCount", allTargets.Count(t => t.Type == "physicalZone") },
                    { "DestinationsCount", allTargets.Count(t => t.Type == "destination") },
                    { "TotalDevicesCount", allTargets.Count(t => t.Type == "device") }
                };

                var aampInfoProperties = new Dictionary<string, string>
                {
                    { "ServerId", siteNode.Id },
                    { "ServerVersion", serverInfo.ServerVersion },
                    { "ServerTrialActive", serverInfo.TrialActive.ToString() }
                };

                Tracker.Instance.TrackEvent("Audio Manager Pro Server Refresh", aampInfoProperties, hierarchyMetrics);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the loading indicator
                // always clears.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Maps an exception type to an error screen. The checks run in order, and the first
        /// matching type wins.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (ex is DriverCommandException)
            {
                Log.Error("Error when sending driver command");
                SetErrorView(genericErrorView, ex.Message);
            }
            else if (ex is AampDriverResponseException aampDriverResponseException)
            {
                // Gateway errors (502, 504) suggest the driver could not reach the server, so the
                // connection screen is shown with its edit-server button; any other status code
                // falls back to the generic screen.
                if (aampDriverResponseException.StatusCode == HttpStatusCode.GatewayTimeout ||
                    aampDriverResponseException.StatusCode == HttpStatusCode.BadGateway)
                {
                    Log.Error("The AAMP driver couldn't process the request", aampDriverResponseException);
                    SetErrorView(connectionErrorView, aampDriverResponseException.Message);
                }
                else
                {
                    Log.Error("Received an error response from the AAMP driver", aampDriverResponseException);
                    SetErrorView(genericErrorView, aampDriverResponseException.Message);
                }
            }
            else if (ex is TimeoutException)
            {
                Log.Error("Server didn't respond", ex);
                // ToString is used here, so the details include the exception type and stack
                // trace, not just its message.
                SetErrorView(connectionErrorView, ex.ToString());
            }
            else if (ex is AampApiException)
            {
                Log.Error("Server responded with bad AAMP code", ex);
                SetErrorView(genericErrorView, ex.Message);
            }
            else if (ex is CefRelaunchException)
            {
                Log.Error("Failed to load web browser", ex);
                SetErrorView(webBrowserErrorView, ex.Message);
            }
            else if (ex is IncompatibleVersionException)
            {
                Log.Error("Incompatible AAMP configuration version", ex);
                SetErrorView(genericErrorView, ex.Message);
            }
            else
            {
                // Anything unrecognized is reported as a tracked error, not just logged, and its
                // full text is shown as details.
                Tracker.Instance.TrackError("Unhandled Error When Loading Pro", ex);
                SetErrorView(genericErrorView, ex.ToString());
            }
        }

        /// <summary>
        /// The details are set before the view is selected, so the screen already carries them when
        /// it becomes the selected view.
        /// </summary>
        private void SetErrorView(InfoViewVM infoViewVM, string errorDetails)
        {
            infoViewVM.ErrorDetails = errorDetails;
            SelectedView = infoViewVM;
        }

        /// <summary>
        /// Returns the first speaker of the site whose Id matches. It throws when the site is
        /// absent or has no speakers, so callers never get an empty Guid from it.
        /// </summary>
        private Guid GetVmsSpeakerForDriverCommunication(Guid siteId)
        {
            List<Guid> speakerIds = audioProConfigService.Sites.FirstOrDefault(s => s.Id == siteId)?.SpeakerIds;

            if (speakerIds == null || !speakerIds.Any())
            {
                throw new InvalidOperationException($"No VMS speakers found for site '{siteId}'.");
            }

            return speakerIds.First();
        }
    }

    /// <summary>
    /// Data for an information or error screen. The command, its name and its icon are optional and
    /// are only set by the six-argument constructor.
    /// </summary>
    internal class InfoViewVM : ObservableObject
    {
        private bool showError;

        public InfoViewVM() { }

        public InfoViewVM(string title, string description, AudioProErrorTypes errorType)
        {
            Title = title;
            Description = description;
            ErrorType = errorType;
        }

        public InfoViewVM(
            string title,
            string description,
            AudioProErrorTypes errorType,
            ICommand command,
            string commandName,
            Icons commandIcon) : this(title, description, errorType)
        {
            Command = command;
            CommandName = commandName;
            CommandIcon = commandIcon;
        }

        public string Title { get; }

        public string Description { get; }

        public AudioProErrorTypes ErrorType { get; }

        public string ErrorDetails { get; set; }

        public ICommand Command { get; }

        public string CommandName { get; }

        public Icons CommandIcon { get; }

        public bool ShowError
        {
            get => showError;
            set => SetProperty(ref showError, value);
        }

        /// <summary>
        /// Only screens created with the Unknown error type count as generic.
        /// </summary>
        public bool IsGenericError => ErrorType == AudioProErrorTypes.Unknown;

        /// <summary>
        /// Flips ShowError on each execution, showing or hiding ErrorDetails.
        /// </summary>
        public ICommand ToggleErrorDetailsCommand =>
            new RelayCommand(() =>
            {
                try
                {
                    ShowError = !ShowError;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex, "Error when trying to toggle error details.");
                }
            });
    }
}
