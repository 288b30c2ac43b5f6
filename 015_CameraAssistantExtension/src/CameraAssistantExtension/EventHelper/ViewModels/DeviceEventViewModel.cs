/*
 * Represents one event of one sub-device for the event helper: a primary configuration item, an
 * optional secondary one, and the device state used for status text. Whether the event is
 * subscribed is derived from the "EventUsed" properties of these items; subscribing or
 * unsubscribing writes that state through the configuration service and then reloads the items.
 * The last trigger time comes first from a shared fetching service and later from live updates
 * through UpdateLastEventUI. GetDeviceEventStateAndLastTrigger is meant to be called repeatedly:
 * it fetches once, then only refreshes the relative time text.
 */
namespace CameraAssistantExtension.EventHelper.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Windows;
    using Telvonex.OptimizerCommon.Administration;
    using VideoOS.ConfigurationAPI;
    using VideoOS.Platform;
    using Telvonex.OptimizerCommon.Util.DeviceState;
    using Telvonex.LoggerRegistryConfig;
    using Services;
    using Properties;

    [Localizable(false)]
    internal class DeviceEventViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so all device events share one instance, created on the first fetch.
        /// </summary>
        private static IEventFetchingService eventFetchingService;

        private EventStates state = EventStates.Stateless;
        private readonly ConfigurationItem subItem;
        private DateTime lastSeen;
        /// <summary>
        /// UTC time when tracking started; one minute later GetDeviceEventStateAndLastTrigger turns
        /// the last-seen display on.
        /// </summary>
        private DateTime activationTime = default;
        private bool showLastSeen = false;
        private bool isSelected;
        /// <summary>
        /// False makes the next GetDeviceEventStateAndLastTrigger call query the fetching service;
        /// true makes it only refresh notifications.
        /// </summary>
        private bool hasFetchedTriggeredEvent = false;
        private DeviceState deviceState;

        public DeviceEventViewModel(string topicName, ConfigurationItem subItem, ConfigurationItem deviceEvent1, ConfigurationItem deviceEvent2, DeviceState deviceState)
        {
            this.TopicName = topicName;
            this.DisplayName = deviceEvent1.DisplayName;
            this.subItem = subItem;
            this.DeviceEvent1 = deviceEvent1;
            this.DeviceEvent2 = deviceEvent2;
            // Reading IsActive evaluates ActiveState, so construction throws ArgumentException
            // when the primary item has no parseable "EventUsed" value. Events counted as active
            // start with the last-seen display shown.
            this.ShowLastSeen = this.IsActive;
            this.deviceState = deviceState;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => this.isSelected;
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsSelected)));
                }
            }
        }

        public ConfigurationItem DeviceEvent1 { get; private set; }

        public ConfigurationItem DeviceEvent2 { get; private set; }

        public string SubDeviceName => this.subItem.DisplayName;

        public string TopicName { get; }

        public string DisplayName { get; }

        public EventActiveStates ActiveState
        {
            get
            {
                // bool.TryParse yields false for a missing property or a null value, which is how
                // an absent or unsupported event is detected.
                var hasPrimaryState = bool.TryParse(ConfigApiHelper.GetProperty(this.DeviceEvent1, "EventUsed")?.Value, out var state1Used);
                var hasSecondaryState = bool.TryParse(ConfigApiHelper.GetProperty(this.DeviceEvent2, "EventUsed")?.Value, out var state2Used);

                if (!hasPrimaryState)
                {
                    throw new ArgumentException("Missing primary device event");
                }

                // Only primary event enabled or secondary event not supported
                if (hasPrimaryState && !hasSecondaryState)
                {
                    return state1Used ? EventActiveStates.PrimaryActive : EventActiveStates.PrimaryInactive;
                }

                // Secondary event enabled or secondary event disabled
                if (state1Used || state2Used)
                {
                    // With both values known: both used gives Active, only the primary gives
                    // SecondaryActive, only the secondary gives SecondaryInactive, and neither
                    // falls through to Inactive.
                    if (state1Used && state2Used)
                    {
                        return EventActiveStates.Active;
                    }
                    
                    return state1Used ? EventActiveStates.SecondaryActive : EventActiveStates.SecondaryInactive;
                }

                return EventActiveStates.Inactive;
            }
        }

        /// <summary>
        /// Every state except Inactive (PrimaryInactive too) counts as active, including
        /// SecondaryInactive, so those devices are not offered for subscription.
        /// </summary>
        public bool IsActive => !this.ActiveState.Equals(EventActiveStates.Inactive);

        public DateTime LastSeen
        {
            get => this.lastSeen;
            set
            {
                // The value is stored even when it is default, but only a real timestamp raises
                // change notifications, together with the two properties derived from it.
                this.lastSeen = value;
                if (this.lastSeen != default)
                {
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeen)));
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeenLocal)));
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeenTimeFrame)));
                }
            }
        }

        public bool ShowLastSeen
        {
            get => this.showLastSeen;
            set
            {
                if (this.showLastSeen != value)
                {
                    this.showLastSeen = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ShowLastSeen)));
                }
            }
        }

        public DateTime LastSeenLocal => this.LastSeen.ToLocalTime();

        public string LastSeenTimeFrame
        {
            get
            {
                if (this.LastSeen == default)
                {
                    return null;
                }

                // LastSeen is compared with UtcNow, so it must hold a UTC time.
                var diff = DateTime.UtcNow - this.LastSeen;
                if (diff < TimeSpan.FromSeconds(10))
                {
                    return Resources.EventHelperEventSeenJustNow;
                }

                if (diff < TimeSpan.FromMinutes(1))
                {
                    return Resources.EventHelperEventSeenLastMinute;
                }

                if (diff < TimeSpan.FromHours(1))
                {
                    // Minutes round up: a difference of 5 min 30 s gives TotalMinutes 5.5,
                    // truncated to 5 and shown as 6.
                    return string.Format(Resources.EventHelperEventSeenXMinutesAgo, 
                        ((int)diff.TotalMinutes + 1).ToString());
                }

                // Compares UTC calendar dates, so "today" and "yesterday" follow UTC days, not the
                // local date used in the fallback.
                if (this.LastSeen.Date == DateTime.UtcNow.Date)
                {
                    return Resources.EventHelperEventSeenToday;
                }

                if (this.LastSeen.Date == DateTime.UtcNow.Date.AddDays(-1))
                {
                    return Resources.EventHelperEventSeenYesterday;
                }

                return this.LastSeenLocal.ToString("d");//Converts date only to local date format
            }
        }

        public EventStates State
        {
            get => this.state;
            set
            {
                if (this.state != value)
                {
                    this.state = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.State)));
                }
            }
        }

        public string DeviceStatusText
        {
            get
            {
                // An unresponding device is reported as offline ahead of any disabled state; a
                // device that is neither gets an empty string.
                if (this.deviceState.DeviceStatus == DeviceStatus.NotResponding)
                {
                    return Resources.EventHelperDeviceStateOffline;
                }

                if (this.deviceState.IsDisabled || !this.subItem.EnableProperty.Enabled)
                {
                    return Resources.EventHelperDeviceStateDisabled;
                }

                return string.Empty;
            }
        }

        public void GetDeviceEventStateAndLastTrigger()
        {
            if (!this.hasFetchedTriggeredEvent)
            {
                try
                {
                    // Restarts the one-minute countdown on every fetch attempt, failed ones
                    // included.
                    this.activationTime = DateTime.UtcNow; //Start "Show last seen" counter

                    if (eventFetchingService == null)
                        eventFetchingService = new EventFetchingService();

                    var lastTriggeredEvent = eventFetchingService.GetLastTriggeredEvent(this.TopicName, this.subItem);

                    // A null result leaves LastSeen unchanged.
                    if (lastTriggeredEvent != null)
                    {
                        //This will prevent showing the first recorded event be shown in the UI as "Just Now"
                        this.UpdateLastEventUI(lastTriggeredEvent.Timestamp, lastTriggeredEvent.Message, false);
                    }

                    this.hasFetchedTriggeredEvent = true;
                }
                catch (EndpointNotFoundException e)
                {
                    // Only an unreachable endpoint is caught here. The flag stays false, so the
                    // next call retries the fetch; other exceptions propagate to the caller.
                    Log.Error("Could not reach event server", e);
                }
            }
            else
            {
                var now = DateTime.UtcNow;
                // Once the last event is more than ten seconds old, the notifications are raised
                // again so bound relative text such as "just now" is recomputed. With no event
                // yet, LastSeen is default, so this fires on every call.
                if (now > this.LastSeen.AddSeconds(10))
                {
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeen)));
                        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeenLocal)));
                        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.LastSeenTimeFrame)));
                        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.State)));
                    }));
                }

                // One minute after activation the last-seen display turns on even if no live event
                // has arrived.
                if(now > this.activationTime.AddMinutes(1)){
                    this.ShowLastSeen = true;
                }
            }
        }

        public void UpdateLastEventUI(DateTime timestamp, string messageId, bool isLive)
        {
            // Older or equal timestamps are ignored. The check uses LastSeen as it is now, while
            // the new value is assigned later on the UI thread.
            if (timestamp > this.LastSeen)
            {
                Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    this.LastSeen = timestamp;
                    if (this.DeviceEvent2 != null)
                    {
                        // Rising or returning state is tracked only for events with a secondary
                        // item: a message id ending in a listed rising suffix means Rising,
                        // anything else means Returning.
                        this.State =
                            EventHelperDefinitions.RisingStateSuffixes.Any(rss => messageId.EndsWith(rss)) ? EventStates.Rising : EventStates.Returning;
                    }

                    // Only live events show last-seen at once; the initial fetch passes false, so
                    // a stored event does not appear early.
                    if (isLive)
                    {
                        this.ShowLastSeen = true;
                    }
                }));
            }
        }

        /// <summary>
        /// Forces the next GetDeviceEventStateAndLastTrigger call to query the fetching service
        /// again.
        /// </summary>
        public void ResetFetchLastRetainedEvent() => this.hasFetchedTriggeredEvent = false;

        public async Task SetSubscriptionStateAsync(bool enabledState)
        {
            // Cleared on the calling thread before the work moves to the thread pool.
            this.IsSelected = false;
            // The configuration calls run on a pool thread; exceptions thrown inside surface when
            // the returned task is awaited.
            await Task.Run(() =>
            {
                IEventConfigurationService eventService = new EventConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
                IConfigApiUtilityService configApiUtilityService = new ConfigApiUtilityService();

                eventService.SetSubscriptionState(this.DeviceEvent1, enabledState);
                // Replaces the item with its refreshed copy: the child of the refreshed item whose
                // "Id" matches. First throws InvalidOperationException when no child matches.
                this.DeviceEvent1 = configApiUtilityService.GetRefreshedConfigItem(this.DeviceEvent1).Children
                    .First(c => ConfigApiHelper.GetProperty(c, "Id").Value == ConfigApiHelper.GetProperty(this.DeviceEvent1, "Id").Value);

                if (this.DeviceEvent2 != null)
                {
                    eventService.SetSubscriptionState(this.DeviceEvent2, enabledState);
                    this.DeviceEvent2 = configApiUtilityService.GetRefreshedConfigItem(this.DeviceEvent2).Children
                        .First(c => ConfigApiHelper.GetProperty(c, "Id").Value == ConfigApiHelper.GetProperty(this.DeviceEvent2, "Id").Value);
                }
                // Enabling clears the flag so the call below fetches the last trigger for the
                // newly subscribed device; disabling sets it so the call only refreshes
                // notifications.
                this.hasFetchedTriggeredEvent = !enabledState;
                this.GetDeviceEventStateAndLastTrigger();

                if (enabledState)
                {
                    // After subscribing, the last-seen display is hidden and the one-minute
                    // countdown restarts from now.
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        this.activationTime = DateTime.UtcNow;
                        this.ShowLastSeen = false;
                    }));
                }

                Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    // IsActive is computed, so its change has to be announced explicitly after the
                    // items are refreshed.
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsActive)));
                }));
            });
        }
    }
}
