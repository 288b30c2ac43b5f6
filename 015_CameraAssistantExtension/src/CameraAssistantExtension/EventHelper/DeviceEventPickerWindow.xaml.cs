namespace CameraAssistantExtension.EventHelper
{
    using System.Collections.Generic;
    using System.Windows;
    using CameraAssistantExtension.EventHelper.ViewModels;

    /// <summary>
    /// Dialog in which the devices to subscribe an event on are ticked; after OK the caller reads
    /// IsSelected of the device events.
    /// </summary>
    internal partial class DeviceEventPickerWindow : Window
    {
        public DeviceEventPickerWindow(List<DeviceEventViewModel> deviceEvents)
        {
            this.InitializeComponent();
            this.ViewModel = new DeviceEventPickerViewModel { DeviceEvents = deviceEvents };
            this.DataContext = this.ViewModel;
        }

        public DeviceEventPickerViewModel ViewModel { get; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
