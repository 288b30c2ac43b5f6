/*
 * Reads the site's device event topics on a worker thread and fills EventTypes on the thread the
 * view model was created on. Only a successful load registers for new-event messages and starts
 * the refresh timer; Dispose undoes both. subDeviceIds is filled while reading and maps each
 * device event to its sub device's id. Both the live handler and the timer walk that map. Set
 * raises PropertyChanged only when a value actually changes.
 */
namespace CameraAssistantExtension.EventHelper.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Telvonex.LoggerRegistryConfig;
    using Telvonex.OptimizerCommon.Administration;
    using Telvonex.OptimizerCommon.Util.DeviceState;
    using VideoOS.ConfigurationAPI;
    using VideoOS.Platform;
    using VideoOS.Platform.Data;
    using VideoOS.Platform.Messaging;
    using Services;
    using Properties;

    /// <summary>
    /// The event topics of the site's devices, read from the configuration API. While shown it
    /// keeps each subscribed event's last-seen time current: new events arrive live, and every
    /// refresh interval the retained events of the Event Server are read for those not fetched yet.
    /// </summary>
    [Localizable(false)]
    internal class EventHelperUserControlViewModel : INotifyPropertyChanged, IDisposable
    {
        private const int RefreshIntervalMs = 10000;
        /// <summary>
        /// Captured at construction so that Post can run collection changes on the creating
        /// thread's context. When there is no context, Post runs the action inline.
        /// </summary>
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        /// <summary>
        /// Filled on the worker thread by ReadEventTypes and read by the timer and the message
        /// handler. The value is the sub device id, which is compared with an incoming event's
        /// source object id.
        /// </summary>
        private readonly Dictionary<DeviceEventViewModel, string> subDeviceIds = new Dictionary<DeviceEventViewModel, string>();
        private Timer refreshTimer;
        private object newEventReceiver;
        private bool isLoading;
        private bool isLiveConnected;
        private string statusText;

        public EventHelperUserControlViewModel()
        {
            // Loading starts as soon as the view model exists. LoadAsync catches its own errors,
            // so awaiting LoadTask tells when loading ended, but not whether it succeeded.
            this.LoadTask = this.LoadAsync();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<EventTypeViewModel> EventTypes { get; } = new ObservableCollection<EventTypeViewModel>();

        public Task LoadTask { get; }

        public bool IsLoading
        {
            get => this.isLoading;
            private set => this.Set(ref this.isLoading, value, nameof(this.IsLoading));
        }

        /// <summary>
        /// True while new events of the Event Server are received.
        /// </summary>
        public bool IsLiveConnected
        {
            get => this.isLiveConnected;
            private set => this.Set(ref this.isLiveConnected, value, nameof(this.IsLiveConnected));
        }

        /// <summary>
        /// Names the hardware whose events can't be used; empty when there is none.
        /// </summary>
        public string StatusText
        {
            get => this.statusText;
            private set => this.Set(ref this.statusText, value, nameof(this.StatusText));
        }

        public void Dispose()
        {
            this.refreshTimer?.Dispose();
            this.refreshTimer = null;
            if (this.newEventReceiver != null)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(this.newEventReceiver);
                this.newEventReceiver = null;
            }
        }

        private async Task LoadAsync()
        {
            this.IsLoading = true;
            try
            {
                // The configuration API calls run on the thread pool so they don't block the
                // caller. The results reach EventTypes through Post, on the captured context.
                var eventTypes = await Task.Run(() => this.ReadEventTypes());
                this.Post(() =>
                {
                    this.EventTypes.Clear();
                    foreach (var eventType in eventTypes)
                    {
                        this.EventTypes.Add(eventType);
                    }
                });

                // This happens only after the topics are read, so the handler starts with
                // subDeviceIds complete. If reading throws, the registration, IsLiveConnected and
                // the timer are all skipped.
                this.newEventReceiver = EnvironmentManager.Instance.RegisterReceiver(this.NewEventIndicationHandler, new MessageIdFilter(MessageId.Server.NewEventIndication));
                this.IsLiveConnected = true;
                // A due time of 0 runs the first RefreshLastSeen at once on a pool thread, then
                // every RefreshIntervalMs.
                this.refreshTimer = new Timer(_ => this.RefreshLastSeen(), null, 0, RefreshIntervalMs);
            }
            catch (Exception e)
            {
                Log.Error("Could not read the device events.", e);
                Tracker.Instance.TrackException(e);
            }
            finally
            {
                this.IsLoading = false;
            }
        }

        private List<EventTypeViewModel> ReadEventTypes()
        {
            IEventConfigurationService eventService = new EventConfigurationService(EnvironmentManager.Instance.MasterSite.ServerId);
            IConfigApiUtilityService configApiUtilityService = new ConfigApiUtilityService();

            var registeredEventTypes = eventService.GetAllRegisteredEventsFromConfiguration();
            var subItems = configApiUtilityService.GetHardwareItems()
                .SelectMany(hardware => configApiUtilityService.GetSubItemsForHardware(hardware, false))
                .ToList();

            // Each device holds its events as the children of the one item of its device event folder.
            var deviceEventItems = new List<(ConfigurationItem SubItem, ConfigurationItem DeviceEvents)>();
            foreach (var subItem in subItems)
            {
                // Sub devices without a device event folder are left out and get no topics.
                var folderItem = configApiUtilityService.GetFolderItems(subItem, "HardwareDeviceEventFolder");
                if (folderItem != null)
                {
                    deviceEventItems.Add((subItem, configApiUtilityService.GetRefreshedConfigItem(folderItem)));
                }
            }

            // Only events whose id matches a registered event type become topics. Hardware with
            // unmatched ids is named in StatusText instead.
            var availableIds = new HashSet<string>(eventService
                .GetAvailableEventTypes(registeredEventTypes, deviceEventItems.SelectMany(d => d.DeviceEvents.Children).ToList())
                .Select(t => ConfigApiHelper.GetProperty(t, EventTypeProperties.ID)?.Value));

            var brokenHardware = eventService.GetBrokenHardware(deviceEventItems.Select(d => d.DeviceEvents).ToList(), registeredEventTypes);
            // This is set on the worker thread, so PropertyChanged is raised there and not through
            // Post.
            this.StatusText = brokenHardware.Any()
                ? string.Format(Resources.EventHelperBrokenHardware, string.Join(", ", brokenHardware.Select(h => h.DisplayName)))
                : string.Empty;

            var states = this.GetDeviceStates(deviceEventItems.Select(d => d.SubItem));

            var deviceEvents = new List<DeviceEventViewModel>();
            foreach (var (subItem, deviceEventsItem) in deviceEventItems)
            {
                var subDeviceId = ConfigApiHelper.GetProperty(subItem, SubDeviceProperties.Id)?.Value;
                // Events are grouped by topic: "Motion Rising" and "Motion Falling" form the topic
                // "Motion", while a stateless event makes a group of one.
                var topics = deviceEventsItem.Children
                    .Where(c => availableIds.Contains(ConfigApiHelper.GetProperty(c, HardwareDeviceEventProperties.ID)?.Value))
                    .GroupBy(c => EventHelperDefinitions.TopicOf(c.DisplayName));

                foreach (var topic in topics)
                {
                    // The rising (or only) event is the primary one, the falling event the secondary.
                    var primary = topic.FirstOrDefault(c => !EventHelperDefinitions.IsFalling(c.DisplayName)) ?? topic.First();
                    // This is null for a stateless topic. If a group holds three or more events,
                    // only the first event other than the primary is kept.
                    var secondary = topic.FirstOrDefault(c => c != primary);
                    var deviceEvent = new DeviceEventViewModel(topic.Key, subItem, primary, secondary, states[subDeviceId]);
                    // The view model itself is the key, so each topic on each device gets its own
                    // entry.
                    this.subDeviceIds[deviceEvent] = subDeviceId;
                    deviceEvents.Add(deviceEvent);
                }
            }

            // A topic offered by several devices merges into one EventTypeViewModel. Topics are
            // ordered by name, and the devices within a topic by sub device name.
            return deviceEvents
                .GroupBy(de => de.TopicName)
                .OrderBy(g => g.Key)
                .Select(g => new EventTypeViewModel(g.Key, g.OrderBy(de => de.SubDeviceName)))
                .ToList();
        }

        /// <summary>
        /// The state of each sub device by its id; a device the state service doesn't know is
        /// Unknown.
        /// </summary>
        private Dictionary<string, DeviceState> GetDeviceStates(IEnumerable<ConfigurationItem> subItems)
        {
            var fqids = new Dictionary<string, FQID>();
            foreach (var subItem in subItems)
            {
                var id = ConfigApiHelper.GetProperty(subItem, SubDeviceProperties.Id)?.Value;
                // Maps the configuration API item type back to the platform's Kind, which the item
                // lookup by object id needs.
                var kind = Kind.DefaultTypeToNameTable.FirstOrDefault(k => k.Value == subItem.ItemType).Key;
                // Ids that are not GUIDs, and items the configuration doesn't return, get no FQID
                // and end up Unknown.
                var item = Guid.TryParse(id, out var objectId) ? Configuration.Instance.GetItem(objectId, kind) : null;
                if (id != null && item != null)
                {
                    fqids[id] = item.FQID;
                }
            }

            var states = new List<FqidState>();
            try
            {
                // If this fails, states stays empty and every device falls back to Unknown,
                // without aborting the load.
                states = DeviceStateService.Instance.GetStatesForFqids(fqids.Values.ToList());
            }
            catch (Exception e)
            {
                Log.Error("Could not read the device states.", e);
            }

            // The dictionary is built from the sub items rather than from fqids, so every non-null
            // id gets an entry even without a state.
            return subItems.Select(s => ConfigApiHelper.GetProperty(s, SubDeviceProperties.Id)?.Value)
                .Where(id => id != null)
                .Distinct()
                .ToDictionary(id => id, id =>
                {
                    // States are matched by object id. An FQID with no returned state gives
                    // Unknown and not disabled.
                    var state = fqids.TryGetValue(id, out var fqid) ? states.FirstOrDefault(s => s.Fqid.ObjectId == fqid.ObjectId) : null;
                    return new DeviceState(null, state?.DeviceStatus ?? DeviceStatus.Unknown, state?.IsDisabled ?? false);
                });
        }

        private void RefreshLastSeen()
        {
            // The loop runs over a snapshot of the keys. Only active events are read, and a
            // failing event is logged while the rest still refresh.
            foreach (var deviceEvent in this.subDeviceIds.Keys.ToList())
            {
                try
                {
                    if (deviceEvent.IsActive)
                    {
                        deviceEvent.GetDeviceEventStateAndLastTrigger();
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Could not read the last event of " + deviceEvent.TopicName, e);
                }
            }
        }

        private object NewEventIndicationHandler(Message message, FQID destination, FQID sender)
        {
            // Only events with a message can match, because the topic is searched for inside the
            // message.
            if (message?.Data is BaseEvent newEvent && newEvent.EventHeader?.Message != null)
            {
                var sourceId = newEvent.EventHeader.Source?.FQID?.ObjectId.ToString();
                // The ids are compared case-insensitively, so the match holds whatever case the
                // configuration ids use.
                foreach (var deviceEvent in this.subDeviceIds.Where(d => string.Equals(d.Value, sourceId, StringComparison.OrdinalIgnoreCase)).Select(d => d.Key))
                {
                    try
                    {
                        // This is a substring match: the message "Motion Rising" updates the topic
                        // "Motion".
                        if (deviceEvent.IsActive && newEvent.EventHeader.Message.Contains(deviceEvent.TopicName))
                        {
                            // The last-seen time is the time of receipt in UTC, not a time from
                            // the event header.
                            deviceEvent.UpdateLastEventUI(DateTime.UtcNow, newEvent.EventHeader.Message, true);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error("Could not show the new event of " + deviceEvent.TopicName, e);
                    }
                }
            }

            return null;
        }

        private void Post(Action action)
        {
            if (this.context != null)
            {
                this.context.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
