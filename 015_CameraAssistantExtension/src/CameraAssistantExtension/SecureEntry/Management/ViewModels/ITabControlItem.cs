/*
 * A tab item view model: a read-only title, settable enabled and selected flags, and an overlay
 * view model.
 */
using CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels
{
    internal interface ITabControlItem
    {
        string Title { get; }
        bool IsEnabled { get; set; }
        bool IsSelected { get; set; }
        OverlayVM OverlayVM { get; }
    }
}
