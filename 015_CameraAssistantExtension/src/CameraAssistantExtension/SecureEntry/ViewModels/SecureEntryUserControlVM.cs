/*
 * Page-level view model that holds the menu tree and the currently shown view. On each selection
 * it picks one of three view models that are built once and reused.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class SecureEntryUserControlVM : ObservableObject, IDisposable
    {
        object selectedView;
        /// <summary>
        /// Built along with this object, so the web view control and connection client exist before
        /// any page is chosen.
        /// </summary>
        WebViewVM webViewVM = new WebViewVM();
        HomePageVM homePageVM = new HomePageVM();
        AddDoorsVM addDoorsVM = new AddDoorsVM();
        /// <summary>
        /// The menu starts open.
        /// </summary>
        bool isMenuOpen = true;

        public SecureEntryUserControlVM()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
            }

            MenuItems = MenuItemDefinitions.GetAllMenuItems();
        }

        public object SelectedView { get => selectedView; set { SetProperty(ref selectedView, value); } }

        public bool IsMenuOpen { get => isMenuOpen; set { SetProperty(ref isMenuOpen, value); } }

        public IEnumerable<NavTreeViewItemModel> MenuItems { get; private set; }

        /// <summary>
        /// Only WebViewNavTreeViewItemModel selections are handled; any other object leaves
        /// SelectedView unchanged.
        /// </summary>
        public async Task SelectViewAsync(object param)
        {
            if (param is WebViewNavTreeViewItemModel viewMenuItem)
            {
                if (viewMenuItem.Type == ViewTypes.Native)
                {

                    // Only Home and AddDoorControllers have native views. Every other native
                    // entry, such as VmsIntegration or the Unspecified Home child, clears
                    // SelectedView.
                    switch (viewMenuItem.View)
                    {
                        case SecureEntryViews.Home:
                            SelectedView = homePageVM;
                            break;
                        case SecureEntryViews.AddDoorControllers:
                            SelectedView = addDoorsVM;
                            break;
                        default:
                            SelectedView = null;
                            break;
                    }
                }
                else if (viewMenuItem.Type == ViewTypes.WebView)
                {
                    // The view switches to the shared web view first, then the page for the
                    // entry's URL loads into the same browser. LoadPageAsync catches its own
                    // exceptions and shows them in a message box, so this await does not throw for
                    // them.
                    SelectedView = webViewVM;
                    await webViewVM.LoadPageAsync(viewMenuItem.Url);
                }
            }
        }

        #region Dispose

        public void Dispose()
        {
            try
            {
            }
            catch (ObjectDisposedException)
            {
                //no need to do anything here
            }
        }
        #endregion
    }
}
