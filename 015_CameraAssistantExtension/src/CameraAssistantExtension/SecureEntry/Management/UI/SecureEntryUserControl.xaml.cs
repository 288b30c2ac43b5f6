using Telvonex.ApplicationTracking;
using CameraAssistantExtension.SecureEntry.Common;
using CameraAssistantExtension.SecureEntry.Common.Models;
using CameraAssistantExtension.SecureEntry.Management.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace CameraAssistantExtension.SecureEntry.Management.UI
{
    /// <summary>
    /// Interaction logic for SecureEntryUserControl.xaml
    /// </summary>
    internal partial class SecureEntryUserControl : System.Windows.Controls.UserControl, IDisposable
    {
        //keeps instance of view model, while allowing for easier access through less explicit references
        private SecureEntryUserControlVM model;
        /// <summary>
        /// Created on first access, so DataContext and every later access share one instance.
        /// Dispose touches only an instance that already exists.
        /// </summary>
        public SecureEntryUserControlVM ViewModel => model ?? (model = new SecureEntryUserControlVM());

        public SecureEntryUserControl()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        public void Dispose()
        {
            // Uses the field rather than ViewModel, so disposing a control that never created its
            // view model does not create one.
            model?.Dispose();
        }

        private void SelectView(NavTreeViewItemModel menuItem)
        {
            // Enabled states are updated before the view switch starts, because SelectViewAsync is
            // not awaited.
            ViewModel.NavigationViewModel.UpdateEnabledStates(menuItem);
            ViewModel.SelectViewAsync(menuItem).Track(Tracker.Instance, "Select secure entry view");
        }

        /// <summary>
        /// Event handler for when the selected page selection in the list changes
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // Only NavTreeViewItemModel entries select a view. A null or other selection is
                // ignored.
                if (e!=null && e.NewValue is NavTreeViewItemModel menuItem)
                {
                    SelectView(menuItem);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Event Handler for when a tree menu item is clicked
        /// </summary>
        /// <remarks>
        /// Ugly hack to circumvent issue where folder items are not selectable
        /// apparently by design, but required for our functionality.
        /// </remarks>
        private void TreeViewItemMouseLeftButtonUpHandler(object sender, MouseButtonEventArgs args)
        {
            try
            {
                var treeViewItem = sender as System.Windows.Controls.TreeViewItem;
                // Items whose header is not a WebViewNavTreeViewItemModel are ignored. The cast
                // would throw if sender were not a TreeViewItem, and the catch below would then
                // log it.
                var navMenuItem = treeViewItem.Header as WebViewNavTreeViewItemModel;
                if (navMenuItem != null && navMenuItem.Type == ViewTypes.Folder)
                {
                    // Uses the model field directly. This is non-null here because the constructor
                    // already created it through ViewModel.
                    model.IsMenuExpanded = true;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
