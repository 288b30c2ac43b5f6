/*
 * Event transition states; Returning shares Falling's value, so both compare equal.
 */
namespace CameraAssistantExtension.EventHelper
{
    enum EventStates
    {
        Rising,
        Falling,
        Stateless,
        Returning = Falling
    }
}
