/*
 * Drives the cardholder management pane through SelectedView. SelectedView holds either the web
 * view, loaded with the chosen menu item's URL and connection info, or one of several preset error
 * views. The constructor subscribes to theme changes and starts InitAsync, which fetches
 * connection info and, on the first run, selects the CardholderManagement menu entry. The menu and
 * retry commands both go through SelectViewAsync. Failures end in HandleError, which picks an
 * error view by exception type or server error code. lastSelectedMenuItem lets a retry return to
 * the page chosen last.
 */
using CameraAssistantExtension.SecureEntry.Services;
using CameraAssistantExtension.SecureEntry.Client.CardholderManagement.UI.Util;
using CameraAssistantExtension.SecureEntry.Common;
using CameraAssistantExtension.SecureEntry.Common.Models;
using CameraAssistantExtension.SecureEntry.Common.ViewModels;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Wpf.AttachedProperties;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection;
using Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage;
using Telvonex.WebBrowser;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement.ViewModels
{
    internal class MainViewModel : ObservableObject, IDisposable
    {
        private readonly InfoViewVM webBrowserErrorView;
        private readonly InfoViewVM secureEntryNotInstalledErrorView;
        private readonly InfoViewVM secureEntryStoppedErrorView;
        /// <summary>
        /// Built in the field initializer and, unlike the other error views, without a retry
        /// command.
        /// </summary>
        private readonly InfoViewVM timeoutErrorView = new InfoViewVM(
            Resources.SecureEntryErrorUnreachable, Resources.SecureEntryErrorUnreachableDescription, CameraAssistantExtension.SecureEntry.Common.SecureEntryErrorTypes.Disconnected);
        private readonly InfoViewVM genericErrorView;
        /// <summary>
        /// Starts with the theme current at construction; later changes arrive through UpdateTheme.
        /// </summary>
        private readonly WebViewVM webViewVM = new WebViewVM(ThemeHandler.Instance.Theme);
        private readonly IConnectionInfoProvider connectionInfoProvider;
        private bool isLoading;
        private object selectedView;
        private bool isMenuExpanded;
        /// <summary>
        /// Set at the end of every SelectViewAsync call that receives a menu model, even when
        /// loading that page failed.
        /// </summary>
        private object lastSelectedMenuItem;

        public MainViewModel()
        {
            // Instance throws InvalidOperationException if the workspace plugin's Init has not set
            // up the theme handler.
            CardholderManagementThemeHandler.Instance.ThemeChanged += Instance_ThemeChanged;

            MenuItems = MenuItemDefinitions.GetSmartClientMenuItems();
            // These views are built here rather than in field initializers because they need
            // RetryCommand, an instance member that a field initializer cannot reference.
            webBrowserErrorView = new InfoViewVM(Resources.SecureEntryErrorWebBrowser, Resources.WebBrowserRelaunchError,
                CameraAssistantExtension.SecureEntry.Common.SecureEntryErrorTypes.Browser, RetryCommand, Resources.Refresh, Icons.Refresh);
            secureEntryNotInstalledErrorView = new InfoViewVM(Resources.SecureEntryErrorNotInstalled,
                Resources.SecureEntryErrorNotInstalledDescription, CameraAssistantExtension.SecureEntry.Common.SecureEntryErrorTypes.Disconnected, RetryCommand, Resources.Refresh, Icons.Refresh);
            secureEntryStoppedErrorView = new InfoViewVM(
                Resources.SecureEntryErrorStopped, Resources.SecureEntryErrorStoppedDescription, CameraAssistantExtension.SecureEntry.Common.SecureEntryErrorTypes.Disconnected, RetryCommand, Resources.Refresh, Icons.Refresh);
            genericErrorView = new InfoViewVM(Resources.SecureEntryErrorGeneric, null,
                CameraAssistantExtension.SecureEntry.Common.SecureEntryErrorTypes.Unknown, RetryCommand, Resources.Refresh, Icons.Refresh);
            connectionInfoProvider = new ConnectionInfoProvider();

            // Not awaited; InitAsync catches its own exceptions and returns false instead of
            // throwing.
            InitAsync().Track(Tracker.Instance, "Init cardholder management");
        }

        public bool IsLoading
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        public object SelectedView
        {
            get => selectedView;
            set => SetProperty(ref selectedView, value);
        }

        public bool IsMenuExpanded
        {
            get => isMenuExpanded;
            set => SetProperty(ref isMenuExpanded, value);
        }

        public System.Collections.Generic.IEnumerable<WebViewNavTreeViewItemModel> MenuItems { get; }

        /// <summary>
        /// Expression-bodied, so each read of the property creates a new command object.
        /// </summary>
        public ICommand ChangeWebViewCommand => new AsyncRelayCommand<WebViewNavTreeViewItemModel>(async (param) =>
        {
            try
            {
                await SelectViewAsync(param);
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        });

        /// <summary>
        /// Re-runs InitAsync and, only if it succeeds, reopens the item chosen last. InitAsync
        /// selects the default entry only when nothing was chosen before, so a page is not loaded
        /// twice.
        /// </summary>
        public ICommand RetryCommand => new AsyncRelayCommand(async () =>
        {
            try
            {
                if (await InitAsync())
                {
                    if (lastSelectedMenuItem != null)
                    {
                        await SelectViewAsync(lastSelectedMenuItem);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleError(ex);
            }
        });

        /// <summary>
        /// Pushes the new theme into the browser settings, then reloads the current page.
        /// </summary>
        public void UpdateTheme(ThemeHint themeHint)
        {
            webViewVM.UpdateBrowserSettings(themeHint);
            webViewVM.ReloadPage();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribing stops the long-lived theme singleton from holding a reference to this view
        /// model.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CardholderManagementThemeHandler.Instance.ThemeChanged -= Instance_ThemeChanged;

                if (connectionInfoProvider != null)
                {
                    connectionInfoProvider.Dispose();
                }
            }
        }

        [Localizable(false)]
        private async Task<bool> InitAsync()
        {
            try
            {
                IsLoading = true;

                // The result is discarded; if the call throws, HandleError shows an error view and
                // InitAsync returns false.
                await connectionInfoProvider.GetConnectionInfoAsync(CancellationToken.None, true);

                if (lastSelectedMenuItem == null)
                {
                    // First searches only the top-level menu items and throws if none has this
                    // view; that exception also goes to HandleError.
                    await SelectViewAsync(MenuItems.First(mi => mi.View == SecureEntryViews.CardholderManagement));
                }

                return true;
            }
            catch (Exception ex)
            {
                HandleError(ex);
                return false;
            }
            finally
            {
                // Clears IsLoading even after SelectViewAsync has already done so, and also on the
                // failure path.
                IsLoading = false;
            }
        }

        private async Task SelectViewAsync(object param)
        {
            // Null or any other type is ignored, and lastSelectedMenuItem stays unchanged.
            if (param is WebViewNavTreeViewItemModel viewMenuItemModel)
            {
                if (viewMenuItemModel.Type == ViewTypes.Folder)
                {
                    // A folder item expands the menu, and if it also has a URL it loads a page as
                    // well.
                    IsMenuExpanded = true;
                }

                if (!string.IsNullOrEmpty(viewMenuItemModel.Url))
                {
                    try
                    {
                        // The web view is selected before the fetch; if the fetch throws,
                        // HandleError replaces it with an error view.
                        SelectedView = webViewVM;
                        IsLoading = true;

                        var connectionInfo = await connectionInfoProvider.GetConnectionInfoAsync(CancellationToken.None, false);

                        webViewVM.LoadPage(viewMenuItemModel.Url, connectionInfo);
                    }
                    catch (Exception ex)
                    {
                        HandleError(ex);
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }

                // Recorded even when loading failed, so RetryCommand reopens the same item.
                lastSelectedMenuItem = viewMenuItemModel;
            }
        }

        private void HandleError(Exception ex)
        {
            // Checked in order: timeout, browser relaunch, server-reported error, then anything
            // else falls to the generic view.
            if (ex is TimeoutException)
            {
                Log.Error("Server didn't respond when trying to load a web view", ex);
                SetErrorView(timeoutErrorView, ex.ToString());
            }
            else if (ex is CefRelaunchException)
            {
                Log.Error("Failed to load web browser", ex);
                SetErrorView(webBrowserErrorView, ex.ToString());
            }
            else if (ex is SimpleMessageClientException smClientException && smClientException.SourceErrors.Any())
            {
                // Only the first source error is used. Its code is compared with the string names
                // of SecureConnectionError values: a code equal to "ServerNotAvailable" picks the
                // stopped view, "ServerNotInstalled" the not-installed view, and any other code
                // the generic view.
                var errorData = smClientException.SourceErrors.First().Value;
                var errorCode = errorData.ErrorCode;
                Log.Error($"Server reported an error when trying to load a web view. {errorData.FullDetails}");
                if (errorCode == SecureConnectionError.ServerNotAvailable.ToString())
                {
                    SetErrorView(secureEntryStoppedErrorView, errorData.FullDetails);
                }
                else if (errorCode == SecureConnectionError.ServerNotInstalled.ToString())
                {
                    SetErrorView(secureEntryNotInstalledErrorView, errorData.FullDetails);
                }
                else
                {
                    SetErrorView(genericErrorView, errorData.FullDetails);
                }
            }
            else
            {
                SetErrorView(genericErrorView, ex.ToString());
            }
        }

        private void SetErrorView(InfoViewVM infoViewVM, string errorDetails)
        {
            // Each error view is one shared instance, so new details overwrite those from the
            // previous error.
            infoViewVM.ErrorDetails = errorDetails;
            SelectedView = infoViewVM;
        }

        private void Instance_ThemeChanged(object sender, EventArgs e)
        {
            // Ignores the sender and reads the current theme from the shared handler.
            UpdateTheme(ThemeHandler.Instance.Theme);
        }
    }
}
