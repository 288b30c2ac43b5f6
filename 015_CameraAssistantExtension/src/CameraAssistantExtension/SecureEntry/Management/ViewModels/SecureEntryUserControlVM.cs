/*
 * View model for the plugin's main view. The constructor builds one connection info provider,
 * which the device management and license services share. It subscribes to token expiry, web page
 * authentication problems and door count changes, then starts InitAsync in the background.
 * InitAsync shows the welcome view, rebuilds the menu, requests a fresh token and pushes the
 * activated door count to the license service. Any failure goes to HandleError, which picks one of
 * the static error views and sets HasError and IsNavigationEnabled. SelectViewAsync switches
 * SelectedView by menu item type. The event handlers start credential refreshes and license syncs
 * as tracked fire-and-forget tasks.
 */
namespace CameraAssistantExtension.SecureEntry.Management.ViewModels
{
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.RoleSettings.SecureEntry;
    using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
    using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
    using Telvonex.OptimizerCommon.UI;
    using Telvonex.OptimizerCommon.UI.Elements;
    using Telvonex.WebBrowser;
    using CameraAssistantExtension.SecureEntry.Common;
    using CameraAssistantExtension.SecureEntry.Common.Models;
    using CameraAssistantExtension.SecureEntry.Common.ViewModels;
    using CameraAssistantExtension.SecureEntry.Management.ViewModels.NavigationMenu;
    using CameraAssistantExtension.SecureEntry.Services;
    using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
    using CameraAssistantExtension.SecureEntry.Services.License;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using VideoOS.Platform;

    /// <summary>
    /// VM class for SecureEntryUserControl, the main view for this plugin.
    /// </summary>
    [Localizable(false)]
    internal class SecureEntryUserControlVM : ObservableObject, IDisposable
    {
        /// <summary>
        /// Static and shared by every instance of this view model; InitAsync switches its IsLoading
        /// flag on while initializing and off again in its finally block.
        /// </summary>
        private static readonly InfoViewVM WelcomeViewVM = new InfoViewVM(isLoading: true);
        /// <summary>
        /// The error views are static singletons, so each one is shown by reference and only its
        /// ErrorDetails change, which SetErrorView overwrites before every display.
        /// </summary>
        private static readonly InfoViewVM TimeoutErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorUnreachable,
            Properties.Resources.SecureEntryErrorUnreachableDescription,
            SecureEntryErrorTypes.Disconnected);
        private static readonly InfoViewVM WebBrowserErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorWebBrowser,
            Properties.Resources.WebBrowserRelaunchError,
            SecureEntryErrorTypes.Browser);
        /// <summary>
        /// Several of these views share the Disconnected error type and differ only in their title
        /// and description resources.
        /// </summary>
        private static readonly InfoViewVM UnsupportedErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorUnsupported,
            Properties.Resources.SecureEntryErrorUnsupportedDescription,
            SecureEntryErrorTypes.Disconnected);
        private static readonly InfoViewVM SecureEntryNotInstalledErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorNotInstalled,
            Properties.Resources.SecureEntryErrorNotInstalledDescription,
            SecureEntryErrorTypes.Disconnected);
        private static readonly InfoViewVM SecureEntryStoppedErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorStopped,
            Properties.Resources.SecureEntryErrorStoppedDescription,
            SecureEntryErrorTypes.Disconnected);
        private static readonly InfoViewVM SecureEntryNotTrustedErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorNotTrusted,
            Properties.Resources.SecureEntryErrorNotTrustedDescription,
            SecureEntryErrorTypes.Disconnected);
        /// <summary>
        /// The generic view has no description, so the user sees only its title plus whatever
        /// ErrorDetails holds.
        /// </summary>
        private static readonly InfoViewVM GenericErrorView = new InfoViewVM(
            Properties.Resources.SecureEntryErrorGeneric,
            null,
            SecureEntryErrorTypes.Unknown);

        /// <summary>
        /// The provider and both services stay null in design mode, because the constructor returns
        /// before creating them.
        /// </summary>
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private readonly IDeviceManagementService deviceManagementService;
        private readonly ISecureEntryLicenseService secureEntryLicenseService;
        /// <summary>
        /// A single web view model is reused for every web view and folder item; only the loaded
        /// page and its credentials change between selections.
        /// </summary>
        private readonly WebViewVM webViewVM = new WebViewVM(ThemeHint.Light);
        private readonly VmsIntegrationVM vmsIntegrationVM = new VmsIntegrationVM();
        /// <summary>
        /// Set only while the Devices view is selected; SelectViewAsync creates a fresh instance on
        /// each selection and disposes it when the user navigates away.
        /// </summary>
        private DeviceManagementVM deviceManagementVM;
        private NavigationVM navigationVM;
        /// <summary>
        /// Remembered so RetryCommand can reopen the item the user last picked after a successful
        /// reinitialization.
        /// </summary>
        private object lastSelectedMenuItem;
        private bool isMenuExpanded = true;
        private object selectedView;
        private bool isLoading;
        private bool hasError;
        private bool isNavigationEnabled;
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureEntryUserControlVM"/> class.
        /// </summary>
        public SecureEntryUserControlVM()
        {
            // The welcome view is set before the design-mode check so that the designer shows it
            // as well.
            this.SelectedView = WelcomeViewVM;
            // In design mode nothing else is wired up: no provider, no services, no event
            // subscriptions and no background initialization.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            this.connectionInfoProvider = new ConnectionInfoProvider();
            // Expiry triggers UpdateConnectionInfoAsync, which requests a new token and hands it
            // to the web view.
            this.connectionInfoProvider.ConnectionInfoExpired += this.ConnectionInfoProvider_ConnectionInfoExpired;

            this.webViewVM.AuthenticationProblem += this.WebViewVM_AuthenticationProblem;

            // Services share the connection info provider
            this.deviceManagementService = new DeviceManagementService(this.connectionInfoProvider);
            this.secureEntryLicenseService = new SecureEntryLicenseService(this.connectionInfoProvider);

            // The handler is a process-wide singleton, so this subscription keeps the view model
            // reachable until Dispose removes it.
            DoorLicenseHandler.Instance.ActivatedDoorCountChanged += this.DoorLicenseHandler_ActivatedDoorCountChanged;

            // InitAsync catches every exception itself and reports it through HandleError; Track
            // only covers anything that escapes.
            _ = this.InitAsync().Track(Tracker.Instance, "Initializing ConnectionInfo Provider");
        }

        // ****
        // Views
        // ****
        public object SelectedView
        {
            get => this.selectedView;
            set => this.SetProperty(ref this.selectedView, value);
        }

        public bool IsMenuExpanded
        {
            get => this.isMenuExpanded;
            set => this.SetProperty(ref this.isMenuExpanded, value);
        }

        // ****
        // NavigationViewModel
        // ****
        public NavigationVM NavigationViewModel
        {
            get => this.navigationVM;
            private set => this.SetProperty(ref this.navigationVM, value);
        }

        // ****
        // View State
        // ****
        public bool IsLoading
        {
            get => this.isLoading;
            set => this.SetProperty(ref this.isLoading, value);
        }

        public bool HasError
        {
            get => this.hasError;
            set => this.SetProperty(ref this.hasError, value);
        }

        public bool IsNavigationEnabled
        {
            get => this.isNavigationEnabled;
            set => this.SetProperty(ref this.isNavigationEnabled, value);
        }

        // ****
        // Commands
        // ****
        public ICommand RetryCommand
        {
            // A new command object is returned on each read. If InitAsync fails, the error view
            // stays up. If it succeeds with no item remembered, the welcome view it selected stays
            // visible.
            get => new AsyncRelayCommand(async () =>
            {
                if (await this.InitAsync())
                {
                    // Show last selected view after successfully loading connection info
                    if (this.lastSelectedMenuItem != null)
                    {
                        await this.SelectViewAsync(this.lastSelectedMenuItem);
                    }
                }
            });
        }

        public ICommand CopyTokenCommand
        {
            // Fetches the current connection info without requesting a new token, copies its
            // access token, and clears the clipboard 30 seconds later.
            get => new AsyncRelayCommand(async () =>
            {
                try
                {
                    var connectionInfo = await this.connectionInfoProvider.GetConnectionInfoAsync(CancellationToken.None);
                    Clipboard.SetText(connectionInfo.AccessToken);

                    await Task.Delay(TimeSpan.FromSeconds(30));  // Wait 30 seconds
                    Clipboard.Clear();  // Clear clipboard
                }
                catch (Exception e)
                {
                    // Failures are reported to the user through an InfoDisplay and are not
                    // rethrown, so the command completes normally.
                    var message = "Failed to copy access token. " + e.Message;
                    new InfoDisplay(message);
                    return;
                }
            });
        }

        // ****
        // SelectViewAsync
        // ****
        public async Task SelectViewAsync(object param)
        {
            // Parameters of any other type are ignored completely, leaving the view and
            // lastSelectedMenuItem unchanged.
            if (param is WebViewNavTreeViewItemModel treeViewItem)
            {
                // If Device Management VM was selected and we have changed views,
                // dispose the old VM.
                if (this.SelectedView == this.deviceManagementVM)
                {
                    // The check runs against the view that is still current, so picking Devices
                    // again while it is shown disposes the old instance and builds a new one.
                    this.deviceManagementVM?.Dispose();
                    this.deviceManagementVM = null;
                }

                if (treeViewItem.Type == ViewTypes.Native)
                {
                    // A native item with an unrecognised view sets SelectedView to null.
                    this.SelectedView = treeViewItem.View switch
                    {
                        SecureEntryViews.VmsIntegration =>
                            this.vmsIntegrationVM,

                        SecureEntryViews.Devices =>
                            this.deviceManagementVM = new DeviceManagementVM(this.deviceManagementService, this.secureEntryLicenseService),

                        _ => null,
                    };
                    this.HasError = false;
                }
                else if (treeViewItem.Type == ViewTypes.WebView)
                {
                    try
                    {
                        // SelectWebViewAsync switches to the web view before awaiting the token.
                        // If that fails, HandleError replaces the view with an error view, and
                        // navigation stays enabled so the user can pick another item.
                        await this.SelectWebViewAsync(treeViewItem.Url);
                        this.HasError = false;
                    }
                    catch (Exception ex)
                    {
                        this.HandleError(preventNavigation: false, ex);
                    }
                }
                else if (treeViewItem.Type == ViewTypes.Folder)
                {
                    // Folder items always expand their tree node and the menu; they load a page
                    // only when the folder carries a URL.
                    treeViewItem.IsExpanded = true;
                    this.IsMenuExpanded = true;

                    if (!string.IsNullOrEmpty(treeViewItem.Url))
                    {
                        try
                        {
                            await this.SelectWebViewAsync(treeViewItem.Url);
                            this.HasError = false;
                        }
                        catch (Exception ex)
                        {
                            this.HandleError(preventNavigation: false, ex);
                        }
                    }
                }

                // Recorded even when loading failed, so Retry reopens the same item.
                this.lastSelectedMenuItem = treeViewItem;
            }
        }

        // ****************
        // IDisposable
        // ****************
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    DoorLicenseHandler.Instance.ActivatedDoorCountChanged -= this.DoorLicenseHandler_ActivatedDoorCountChanged;
                    // Disposing the device management VM cancels its pending device fetch through
                    // its own token source.
                    this.connectionInfoProvider?.Dispose();
                    this.deviceManagementVM?.Dispose();
                }
                this.disposedValue = true;
            }
        }

        // ****
        // Private Methods
        // ****
        private async Task SelectWebViewAsync(string url)
        {
            // The view is switched first, then the connection info is awaited with default
            // arguments, and only then is the page loaded with it.
            this.SelectedView = this.webViewVM;
            this.webViewVM.LoadPage(url, await this.connectionInfoProvider.GetConnectionInfoAsync());
            this.HasError = false;
        }

        /// <summary>
        /// Disables menu and performs VM initialization.
        /// </summary>
        private async Task<bool> InitAsync()
        {
            try
            {
                // Resetting HasError here lets a retry clear an earlier error state before the new
                // attempt.
                this.IsLoading = true;
                this.HasError = false;

                WelcomeViewVM.IsLoading = true;
                this.SelectedView = WelcomeViewVM;

                new SecureEntryPermissionItemManager().InitDefaultPermissions();

                // The menu is rebuilt on every call, so a retry replaces the previous navigation
                // model.
                this.NavigationViewModel = new NavigationVM(MenuItemDefinitions.GetAdminNavigationStructure());

                // Init connection
                await this.connectionInfoProvider.GetConnectionInfoAsync(CancellationToken.None, requestNewToken: true);

                // License sync failures of the device management exception type are logged inside
                // SynchronizeLicenseStateAsync and do not fail initialization; other exceptions
                // reach the catch below.
                await this.SynchronizeLicenseStateAsync();

                // Navigation is enabled only on success; on failure preventNavigation: true leaves
                // it disabled.
                this.IsNavigationEnabled = true;
                return true;
            }
            catch (Exception ex)
            {
                this.HandleError(preventNavigation: true, ex);
                return false;
            }
            finally
            {
                // Runs on both paths, so the welcome spinner and IsLoading are always cleared,
                // even after an error view has replaced the welcome view.
                WelcomeViewVM.IsLoading = false;
                this.IsLoading = false;
            }
        }

        private async Task SynchronizeLicenseStateAsync()
        {
            try
            {
                // The full current count is sent on every sync, not a difference, so repeated
                // syncs converge on the same value.
                var activatedDoorCount = DoorLicenseHandler.Instance.ActivatedDoorCount;
                await this.secureEntryLicenseService.UpdateDoorLicenseCountAsync(activatedDoorCount);
                Log.Info($"Secure Entry license state synchronized. Activated: {activatedDoorCount}");
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                // Only this exception type is swallowed; others propagate to InitAsync's handler
                // or to Track when called from the event handler.
                Log.Error($"Failed to synchronize Secure Entry license state. {ex.Message}");
            }
        }

        private async Task UpdateConnectionInfoAsync()
        {
            try
            {
                // requestNewToken forces a refresh instead of reusing cached connection info,
                // which both expiry and authentication problems need.
                var connectionInfo = await this.connectionInfoProvider.GetConnectionInfoAsync(CancellationToken.None, requestNewToken: true);
                this.webViewVM.UpdateCredentials(connectionInfo);
            }
            catch (Exception ex)
            {
                // A failed refresh replaces the current view with an error view but keeps the menu
                // usable.
                this.HandleError(preventNavigation: false, ex);
            }
        }

        private void HandleError(bool preventNavigation, Exception ex)
        {
            // Checks run in order and the first match wins; for example, a
            // SimpleMessageClientException with no source errors falls through to the generic view
            // with the full exception text.
            if (ex is TimeoutException)
            {
                Log.Error("Server didn't respond when trying to load a web view", ex);
                this.SetErrorView(TimeoutErrorView, ex.ToString());
            }
            else if (ex is CefRelaunchException)
            {
                Log.Error("Failed to load web browser", ex);
                this.SetErrorView(WebBrowserErrorView, ex.ToString());
            }
            else if (ex is SecureConnectionException connEx &&
                     connEx.ErrorType == SecureConnectionError.UnsupportedVMSVersion)
            {
                Log.Error("VMS version 2024 R1 or higher required");
                this.SetErrorView(UnsupportedErrorView, ex.ToString());
            }
            else if (ex is SimpleMessageClientException sm && sm.SourceErrors.Any())
            {
                // Only the first source error is examined; its string error code is compared with
                // the names of SecureConnectionError members.
                var error = sm.SourceErrors.First().Value;
                var errorCode = error.ErrorCode;

                Log.Error("Server reported an error when trying to load a web view. " + error.FullDetails);

                // For example, the code "ServerNotAvailable" equals
                // SecureConnectionError.ServerNotAvailable.ToString() and selects the stopped
                // view.
                if (errorCode == SecureConnectionError.ServerNotAvailable.ToString())
                {
                    this.SetErrorView(SecureEntryStoppedErrorView, error.FullDetails);
                }
                else if (errorCode == SecureConnectionError.ServerNotInstalled.ToString())
                {
                    this.SetErrorView(SecureEntryNotInstalledErrorView, error.FullDetails);
                }
                else if (errorCode == SecureConnectionError.ServerNotTrusted.ToString())
                {
                    this.SetErrorView(SecureEntryNotTrustedErrorView, error.FullDetails);
                }
                else
                {
                    this.SetErrorView(GenericErrorView, error.FullDetails);
                }
            }
            else
            {
                this.SetErrorView(GenericErrorView, ex.ToString());
            }

            this.HasError = true;
            // With preventNavigation true, as InitAsync passes, the menu is disabled until a retry
            // succeeds.
            this.IsNavigationEnabled = !preventNavigation;
        }

        private void SetErrorView(InfoViewVM infoViewVM, string errorDetails)
        {
            // The details are written onto the shared static instance, so the most recent error's
            // text is what any holder of that view sees.
            infoViewVM.ErrorDetails = errorDetails;
            this.SelectedView = infoViewVM;
        }

        // ****************
        // Event Handlers
        // ****************
        private void ConnectionInfoProvider_ConnectionInfoExpired(object sender, EventArgs e)
        {
            Log.Debug("Connection info expired - requesting new connection info");
            // Discarded task; UpdateConnectionInfoAsync handles its own errors through
            // HandleError.
            _ = this.UpdateConnectionInfoAsync().Track(Tracker.Instance, "Update connection info");
        }

        private void WebViewVM_AuthenticationProblem(object sender, EventArgs e)
        {
            Log.Error("Page authentication problem detected - requesting new connection info");
            // Uses the same refresh path as token expiry.
            _ = this.UpdateConnectionInfoAsync().Track(Tracker.Instance, "Update connection info");
        }

        private void DoorLicenseHandler_ActivatedDoorCountChanged(object sender, EventArgs e)
        {
            // Each change in the activated count triggers a new full sync.
            _ = this.SynchronizeLicenseStateAsync().Track(Tracker.Instance, "Synchronize door license");
        }
    }
}
