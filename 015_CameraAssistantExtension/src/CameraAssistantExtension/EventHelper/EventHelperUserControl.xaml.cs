/*
 * Backs the event helper view: it binds to a lazily created view model and turns button clicks
 * into unsubscribe and subscribe actions on event types and their device events. Unsubscribing
 * asks for confirmation, then switches the device event off and reports failures through the event
 * type's status text. Adding devices opens a modal picker limited to inactive device events and
 * subscribes the ones ticked there. A wheel handler scrolls the event list by hand.
 */
namespace CameraAssistantExtension.EventHelper
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Telvonex.ApplicationTracking;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.UI.Wpf;
    using CameraAssistantExtension.EventHelper.ViewModels;
    using Properties;

    /// <summary>Interaction logic for EventHelperUserControl.xaml</summary>
    [Localizable(false)]
    internal partial class EventHelperUserControl : IDisposable
    {
        /// <summary>
        /// Created on the first read of ViewModel and null until then, so Dispose only disposes it
        /// if it exists.
        /// </summary>
        private EventHelperUserControlViewModel model;
        public EventHelperUserControl()
        {
            this.InitializeComponent();
            // Reading ViewModel here creates the model, so the bindings see it from the start.
            this.DataContext = this.ViewModel;
        }

        public EventHelperUserControlViewModel ViewModel => this.model ?? (this.model = new EventHelperUserControlViewModel());

        public void Dispose()
        {
            if (this.model != null)
            {
                this.model.Dispose();
            }
        }

        /// <summary>
        /// Acts only after a Yes answer. Errors from switching off are caught here, logged and
        /// tracked, then shown through the event type's status text on the UI thread instead of
        /// reaching the click handler.
        /// </summary>
        private async Task UnsubscribeFromEventAsync(EventTypeViewModel eventType, DeviceEventViewModel deviceEvent)
        {

            if (MessageBox.Show(Properties.Resources.EventHelperConfirmDeviceUnsubscriptionText, Properties.Resources.EventHelperConfirmDeviceUnsubscriptionTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Tracker.Instance.TrackEvent("Started Device Event Unsubscription");
                try
                {
                    await deviceEvent.SetSubscriptionStateAsync(false);
                }
                catch (Exception e)
                {
                    Tracker.Instance.TrackError("Unsubscribing Device Event Failed", e);
                    Log.Error("Could not unsubscribe from device event.", e);
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() => { eventType.StatusText = Properties.Resources.EventHelperUnsubscribeDeviceEventError; }));
                }
            }
        }

        private void OpenSubscriptionWindow(EventTypeViewModel eventType)
        {
            // Clears earlier ticks so the picker opens with nothing selected and the later
            // IsSelected filter sees only this session's choices.
            foreach (DeviceEventViewModel de in eventType.DeviceEvents)
            {
                de.IsSelected = false;
            }

            // Only device events whose IsActive is false are offered, sorted by sub-device name.
            var availableDevices = eventType.DeviceEvents.Where(de => de.IsActive == false).OrderBy(de => de.SubDeviceName).ToList();

            var window = new DeviceEventPickerWindow(availableDevices)
            {
                Icon = Telvonex.OptimizerCommon.Properties.Resources.Optimizer_16x16.ToBitmapImage(),
                Title = Properties.Resources.EventHelperSubscriptionWindowTitle
            };

            // Owning the picker by the process's main window handle keeps the modal dialog
            // attached to the host window.
            _ = new WindowInteropHelper(window)
            {
                Owner = Process.GetCurrentProcess().MainWindowHandle
            };
            var result = window.ShowDialog();

            // ShowDialog returns a nullable bool, and only true subscribes anything; false or null
            // leaves every device as it was.
            if (result == true)
            {
                var selectedDevices = window.ViewModel.DeviceEvents.Where(de => de.IsSelected).ToList();

                // The subscription task is handed to Track rather than awaited, so this method
                // returns before the subscription finishes.
                eventType.SubscribeOnDevicesAsync(selectedDevices).Track(Tracker.Instance, "Subscribe device events");
            }
        }

        private void EventButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // One handler serves every button in the list: the button's Name chooses the
                // action, and its DataContext supplies the view model.
                if (e.OriginalSource is Button button)
                {
                    if (button.Name.Equals("Unsubscribe") && button.DataContext is DeviceEventViewModel de)
                    {
                        // For Unsubscribe the owning event type comes from the Tag, since the
                        // DataContext is the device event itself.
                        EventTypeViewModel eventType = button.Tag as EventTypeViewModel;
                        this.UnsubscribeFromEventAsync(eventType, de).Track(Tracker.Instance, "Unsubscribe device event");
                    }
                    else if (button.Name.Equals("AddDevices") && button.DataContext is EventTypeViewModel eventType)
                    {
                        this.OpenSubscriptionWindow(eventType);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches only exceptions raised synchronously; faults in the returned tasks are
                // left to Track.
                Tracker.Instance.TrackException(exception);
            }
        }

        private void EventDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Reaches the list's ScrollViewer as the child of the Border that is its first
                // visual child. If the template differs, the pattern fails and nothing scrolls; a
                // list without visual children throws, and that is logged below.
                if (VisualTreeHelper.GetChild(this.EventListView, 0) is System.Windows.Controls.Border border && border.Child is ScrollViewer scroller)
                {
                    // Subtracting Delta scrolls opposite the wheel value: a Delta of +120 moves
                    // the offset from 300 to 180, toward the top.
                    scroller.ScrollToVerticalOffset(scroller.ContentVerticalOffset - e.Delta);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error when handling datagrid PreviewMouseWheel event", ex);
            }
        }
    }
}
