/*
 * Holds the device events the picker window lists for selection.
 */
namespace CameraAssistantExtension.EventHelper.ViewModels
{
    using System.Collections.Generic;

    internal class DeviceEventPickerViewModel
    {
        public List<DeviceEventViewModel> DeviceEvents { get; set; }
    }
}
