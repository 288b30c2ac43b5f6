/*
 * Names the kinds of node shown in the audio edge tree view.
 */
namespace CameraAssistantExtension.Speaker.AudioEdge.AudioTreeView
{
    internal enum NodeType
    {
        Root,
        Device,
        Site,
        PagingSource,
        PagingZone,
        PhysicalZone,
        PagingZones,
        PhysicalZones,
        UnassignedDevices
    }
}
