using CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement;
using System.Windows;
using System.Windows.Controls;

namespace CameraAssistantExtension.SecureEntry.Management.UI.Views.DeviceManagement
{
    /// <summary>
    /// Interaction logic for DeviceAddUpdateFormView.xaml
    /// </summary>
    internal partial class DeviceAddUpdateFormView : UserControl
    {
        public DeviceAddUpdateFormView()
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
                // Forward only when the event came from a PasswordBox whose DataContext is a
                // ManagementOverlayVM and it holds text; an emptied box leaves the view-model's
                // last value as it is.
                if (e.Source is PasswordBox box
                    && box.DataContext is ManagementOverlayVM vm
                    && !string.IsNullOrEmpty(box.Password))
                {
                    vm.Password = box.Password;
                }
            }
            catch (System.Exception x)
            {
                // A failure here is logged to the tracker and swallowed, so a typing event never
                // throws out of the form.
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
                // Clear only on the change to hidden; becoming visible leaves the box alone.
                if (e.Property.Name is nameof(IsVisible) && (bool)e.NewValue is false)
                {
                    // Wiping the box when the form hides keeps a typed password from showing again
                    // the next time it opens.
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
