using CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement;
using System.Windows;
using System.Windows.Controls;


namespace CameraAssistantExtension.SecureEntry.Management.UI.Views.DeviceManagement
{
    /// <summary>
    /// Interaction logic for DeviceDiscoveryAddFormView.xaml
    /// </summary>
    internal partial class DeviceDiscoveryAddFormView : UserControl
    {
        public DeviceDiscoveryAddFormView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When the password input changes, this function sends the new value to the view-model so it's up to date for submission
        /// </summary>
        private void DevicePasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Forward only when the box's DataContext is a DiscoveryAddOverlayVM and the
                // password is non-empty; clearing the box leaves the view-model's copy as it is.
                if (e.Source is PasswordBox box
                    && box.DataContext is DiscoveryAddOverlayVM vm
                    && !string.IsNullOrEmpty(box.Password))
                {
                    vm.Password = box.Password;
                }
            }
            catch (System.Exception x)
            {
                // Errors are tracked and swallowed so that a password change never throws out of
                // the form.
                Tracker.Instance.TrackException(x, "Update password text");
            }
        }

        /// <summary>
        /// When the modal closes, this function clears the password input
        /// </summary>
        private void Modal_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only the switch to hidden clears the box; showing the form does not touch it.
                if (e.Property.Name is nameof(IsVisible) && (bool)e.NewValue is false)
                {
                    // Emptying the box here means a reopened form starts without the password
                    // typed last time.
                    DevicePasswordBox.Password = string.Empty;
                }
            }
            catch (System.Exception x)
            {
                Tracker.Instance.TrackException(x, "Close modal");
            }
        }
    }
}
