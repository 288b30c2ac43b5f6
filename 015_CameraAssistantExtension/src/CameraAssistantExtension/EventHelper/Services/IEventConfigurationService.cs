/*
 * Event configuration over configuration items. It reads all registered events, derives available
 * event types from registered types and sub-device events, and finds broken hardware by comparing
 * device events with all event types. It also switches a device event's subscription on or off.
 */
using System.Collections.Generic;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.EventHelper.Services
{
    internal interface IEventConfigurationService
    {
        List<ConfigurationItem> GetAllRegisteredEventsFromConfiguration();
        List<ConfigurationItem> GetAvailableEventTypes(List<ConfigurationItem> registeredEventTypes, List<ConfigurationItem> subDeviceEvents);
        List<ConfigurationItem> GetBrokenHardware(List<ConfigurationItem> deviceEvents, List<ConfigurationItem> allEventTypes);
        void SetSubscriptionState(ConfigurationItem deviceEvent, bool enabledState);
    }
}
