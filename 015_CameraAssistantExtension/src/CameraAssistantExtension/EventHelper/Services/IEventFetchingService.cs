/*
 * Looks up the most recent triggered event for a topic name on a given sub-device.
 */
using VideoOS.ConfigurationAPI;
using VideoOS.Platform.Proxy.Alarm;

namespace CameraAssistantExtension.EventHelper.Services
{
    internal interface IEventFetchingService
    {
        EventLine GetLastTriggeredEvent(string eventTopicName, ConfigurationItem subDeviceConfigItem);
    }
}
