/*
 * The two parts of an event topic name: namespace and event name.
 */
namespace CameraAssistantExtension.EventHelper.Converters
{
    enum TopicNameParts
    {
        Namespace, EventName
    }
}
