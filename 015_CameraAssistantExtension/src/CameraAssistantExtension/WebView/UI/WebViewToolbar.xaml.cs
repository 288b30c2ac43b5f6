/*
 * Toolbar window whose view model is created lazily on first access and set as DataContext in the
 * constructor, so bindings and code share one instance; when the hide animation finishes, the
 * model is marked collapsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using CameraAssistantExtension.WebView.ViewModels;

namespace CameraAssistantExtension.WebView.UI
{
    internal partial class WebViewToolbar : Window {
        private WebViewToolbarVM viewModel;

        public WebViewToolbar()
        {
            InitializeComponent();
            DataContext = ViewModel;
        }

        public WebViewToolbarVM ViewModel {
            get { return viewModel ?? (viewModel = new WebViewToolbarVM()); }
        }

        private void HideToolbarAnimation_Completed(object sender, EventArgs e) {
            try {
                ViewModel.IsExpanded = false;
            } catch (Exception ex) {
                Tracker.Instance.TrackException(ex, "Error when running post-animation code");
            }
        }
    }
}
