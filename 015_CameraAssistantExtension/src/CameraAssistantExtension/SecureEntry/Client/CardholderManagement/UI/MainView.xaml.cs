using CameraAssistantExtension.SecureEntry.Client.CardholderManagement.ViewModels;
using CameraAssistantExtension.SecureEntry.Common.Models;
using System;
using System.Windows;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement.UI
{
    /// <summary>
    /// The cardholder management view item: the menu of access-control pages and the selected page
    /// or error view of its MainViewModel (the DataContext the view item manager sets).
    /// </summary>
    internal partial class MainView : ViewItemWpfUserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ends the view model with the view.
        /// </summary>
        public override void Close()
        {
            (DataContext as IDisposable)?.Dispose();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (e.NewValue is WebViewNavTreeViewItemModel menuItem && DataContext is MainViewModel viewModel)
                {
                    viewModel.ChangeWebViewCommand.Execute(menuItem);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
