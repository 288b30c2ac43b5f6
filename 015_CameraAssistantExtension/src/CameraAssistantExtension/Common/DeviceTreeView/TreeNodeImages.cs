/*
 * Image keys for device tree nodes. Folder, loading and update keys come first. Cameras, speakers,
 * radars, generic devices and output devices each get a plain key followed by connected,
 * disconnected and disabled variants.
 */
namespace CameraAssistantExtension.Common.DeviceTreeView
{
    public enum TreeNodeImages
    {
        FolderKey,
        LoadingKey,
        CameraKey,
        CameraConnectedKey,
        CameraDisconnectedKey,
        CameraDisabledKey,
        SpeakerKey,
        SpeakerConnectedKey,
        SpeakerDisconnectedKey,
        SpeakerDisabledKey,
        RadarKey,
        RadarConnectedKey,
        RadarDisconnectedKey,
        RadarDisabledKey,
        DeviceKey,
        DeviceConnectedKey,
        DeviceDisconnectedKey,
        DeviceDisabledKey,
        UpdateKey,
        OutputDeviceKey,
        OutputDeviceConnectedKey,
        OutputDeviceDisconnectedKey,
        OutputDeviceDisabledKey
    }
}
