/*
 * What an audio pro action targets: site, physical zone, device or destination.
 */
namespace CameraAssistantExtension.Speaker.Pro
{
    public enum AudioProTargetTypes
    {
        Site,
        PhysicalZone,
        Device,
        Destination
    }
}
