/*
 * Names the kinds of audio tree node; each AudioEdgeTreeNode stores one, and zone nodes take
 * theirs from the zone.
 */
namespace CameraAssistantExtension.AudioManagerEdge.Admin.AudioTreeView
{
    internal enum NodeType
    {
        Root,
        Device,
        Site,
        PagingSource,
        Zone,
        PagingZone,
        PhysicalZone,
        PagingZones,
        PhysicalZones,
        DestinationConfig,
        SourceSelection,
        Source,
        UnassignedDevices
    }
}
