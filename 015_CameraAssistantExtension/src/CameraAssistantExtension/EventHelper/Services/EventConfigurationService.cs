using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.OptimizerCommon.Administration;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.EventHelper.Services
{
    /// <summary>
    /// Reads the registered event types and the devices' events from the configuration API of the
    /// server, and turns a device event's subscription (its EventUsed flag) on or off.
    /// </summary>
    [Localizable(false)]
    internal class EventConfigurationService : IEventConfigurationService
    {
        private readonly ConfigApiClient client;

        public EventConfigurationService(ServerId serverId)
        {
            client = new ConfigApiClient
            {
                ServerAddress = serverId.ServerHostname,
                Serverport = serverId.Serverport
            };
            client.Initialize();
        }

        /// <summary>
        /// The event types of every event type group.
        /// </summary>
        public List<ConfigurationItem> GetAllRegisteredEventsFromConfiguration()
        {
            var groups = client.GetChildItems("/EventTypeGroupFolder") ?? new ConfigurationItem[0];

            return groups
                .SelectMany(g => client.GetChildItems(g.Path + "/EventTypeFolder") ?? new ConfigurationItem[0])
                .ToList();
        }

        /// <summary>
        /// The registered event types that at least one of the devices' events refers to (by Id).
        /// </summary>
        public List<ConfigurationItem> GetAvailableEventTypes(List<ConfigurationItem> registeredEventTypes, List<ConfigurationItem> subDeviceEvents)
        {
            var usedIds = new HashSet<string>(subDeviceEvents.Select(e => ConfigApiHelper.GetProperty(e, HardwareDeviceEventProperties.ID)?.Value));

            return registeredEventTypes
                .Where(t => usedIds.Contains(ConfigApiHelper.GetProperty(t, EventTypeProperties.ID)?.Value))
                .ToList();
        }

        /// <summary>
        /// The hardware whose device events refer to event types that are not registered, e.g.
        /// after a driver change; its events can't be subscribed until the hardware is refreshed.
        /// </summary>
        public List<ConfigurationItem> GetBrokenHardware(List<ConfigurationItem> deviceEvents, List<ConfigurationItem> allEventTypes)
        {
            var knownIds = new HashSet<string>(allEventTypes.Select(t => ConfigApiHelper.GetProperty(t, EventTypeProperties.ID)?.Value));

            return deviceEvents
                .Where(de => de.Children.Any(c => !knownIds.Contains(ConfigApiHelper.GetProperty(c, HardwareDeviceEventProperties.ID)?.Value)))
                .Select(de => client.GetItem(ParentOf(de.ParentPath)))
                .Where(device => device != null)
                .Select(device => client.GetItem(ParentOf(device.ParentPath)))
                .Where(hardware => hardware != null)
                .GroupBy(hardware => hardware.Path)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// Sets EventUsed of the device event in its device's event item and saves that item.
        /// </summary>
        public void SetSubscriptionState(ConfigurationItem deviceEvent, bool enabledState)
        {
            var deviceEventsItem = client.GetItem(deviceEvent.Path) ?? throw new Exception("Device event '" + deviceEvent.DisplayName + "' not found");
            var id = ConfigApiHelper.GetProperty(deviceEvent, HardwareDeviceEventProperties.ID)?.Value;
            var child = deviceEventsItem.Children.FirstOrDefault(c => ConfigApiHelper.GetProperty(c, HardwareDeviceEventProperties.ID)?.Value == id)
                ?? throw new Exception("Device event '" + deviceEvent.DisplayName + "' not found");

            child.SetPropertyNoServerValidation(HardwareDeviceEventProperties.EventUsed, enabledState.ToString());

            var result = client.SetItem(deviceEventsItem);
            if (result == null || !result.ValidatedOk)
            {
                throw new ConfigApiValidationException(result);
            }
        }

        /// <summary>
        /// The owner of a folder path ("Camera[id]/HardwareDeviceEventFolder" gives "Camera[id]").
        /// </summary>
        private static string ParentOf(string folderPath)
        {
            var slash = folderPath?.LastIndexOf('/') ?? -1;
            return slash > 0 ? folderPath.Substring(0, slash) : folderPath;
        }
    }
}
