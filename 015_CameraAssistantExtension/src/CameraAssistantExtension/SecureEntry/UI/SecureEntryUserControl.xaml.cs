/*
 * Code-behind of the Secure Entry page. It binds the page to a SecureEntryUserControlVM and
 * forwards tree selection changes to that view model, which switches the displayed view.
 */
using CameraAssistantExtension.SecureEntry.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Telvonex.ApplicationTracking;

namespace CameraAssistantExtension.SecureEntry.UI
{
    /// <summary>
    /// Interaction logic for SecureEntryUserControl.xaml
    /// </summary>
    internal partial class SecureEntryUserControl : UserControl, IDisposable
    {
        SecureEntryUserControlVM model;

        /// <summary>
        /// Created on first read. The constructor reads it, so model is set before any selection
        /// event arrives.
        /// </summary>
        public ViewModels.SecureEntryUserControlVM ViewModel
        {
            get
            {
                if (model == null) model = new SecureEntryUserControlVM();
                return model;
            }
        }

        public SecureEntryUserControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the menu items and views come from this view
            // model.
            DataContext = ViewModel;

            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
            }
        }

        /// <summary>
        /// Reached through SecureEntryUserControlWrapper.Dispose, which passes disposal on to the
        /// view model.
        /// </summary>
        public void Dispose()
        {
            if (model != null)
            {
                model.Dispose();
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (e is not null && e.NewValue is NavTreeViewItemModel newValue && newValue is not null)
                {
                    // The task is not awaited but handed to Track with a label. As in any async
                    // method, exceptions inside SelectViewAsync end up in that task rather than in
                    // this catch.
                    model.SelectViewAsync(newValue).Track(Tracker.Instance, "Select secure entry view");
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
