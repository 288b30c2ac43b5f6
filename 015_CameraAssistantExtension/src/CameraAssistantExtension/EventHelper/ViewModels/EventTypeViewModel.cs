namespace CameraAssistantExtension.EventHelper.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Telvonex.LoggerRegistryConfig;
    using Properties;

    /// <summary>
    /// One event topic with the device events of every device that offers it.
    /// </summary>
    internal class EventTypeViewModel : INotifyPropertyChanged
    {
        private string statusText;

        public EventTypeViewModel(string topicName, IEnumerable<DeviceEventViewModel> deviceEvents)
        {
            this.TopicName = topicName;
            this.DeviceEvents = new ObservableCollection<DeviceEventViewModel>(deviceEvents);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string TopicName { get; }

        public ObservableCollection<DeviceEventViewModel> DeviceEvents { get; }

        /// <summary>
        /// The last failure of a subscription change; empty while none failed.
        /// </summary>
        public string StatusText
        {
            get => this.statusText;
            set
            {
                if (this.statusText != value)
                {
                    this.statusText = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.StatusText)));
                }
            }
        }

        /// <summary>
        /// Subscribes the topic on each device in turn; a device that fails sets the status text
        /// and the others are still subscribed.
        /// </summary>
        public async Task SubscribeOnDevicesAsync(List<DeviceEventViewModel> deviceEvents)
        {
            this.StatusText = string.Empty;
            foreach (var deviceEvent in deviceEvents)
            {
                try
                {
                    await deviceEvent.SetSubscriptionStateAsync(true);
                }
                catch (Exception e)
                {
                    Log.Error("Could not subscribe to device event.", e);
                    this.StatusText = Resources.EventHelperSubscribeDeviceEventError;
                }
            }
        }
    }
}
