/*
 * Code-behind for the settings panel. It binds the panel to its view model and hands the
 * snapshot-folder button click to that view model.
 */
using PelreTro.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using PelreTro.Utility;

namespace PelreTro.Option
{   
    /// <summary>
    /// Interaction logic for BelraLinSettingsPanelUserControl.xaml
    /// </summary>
    partial class BelraLinSettingsPanelUserControl : UserControl
    {       
        BelraLinSettingsPanelViewModel model;

        public BelraLinSettingsPanelUserControl()
        {
            InitializeComponent();
            // Reading ViewModel creates the model on first use, so the bindings attach to the same
            // instance that the plugin later fills.
            DataContext = ViewModel;
        }  

        public BelraLinSettingsPanelViewModel ViewModel
        {
            get
            {
                if (model == null)
                {
                    model = new BelraLinSettingsPanelViewModel();
                }
                return model;
            }
        }

        private void SnapshotLocationButtonHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                ViewModel.OpenFolderBrowserDialog();
            }
            catch (Exception ex)
            {
                // Errors from the folder dialog are tracked and not rethrown, so the panel stays
                // open.
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
