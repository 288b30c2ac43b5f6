using CameraAssistantExtension.DeviceBrowser;
using Telvonex.OptimizerCommon.Util;

namespace CameraAssistantExtension.Common.DeviceTreeView
{
    /// <summary>
    /// One root of the device tree: its name and image, the finder that loads its folders, how
    /// deep to preload, an optional filter that hides devices, and the loaded root folder.
    /// </summary>
    internal class RootNodeConfiguration
    {
        public RootNodeConfiguration(string name, TreeNodeImages rootImage, DeviceTreeFinder deviceTreeFinder, int preLoadDepth, bool deferLoading = false)
        {
            Name = name;
            RootImage = rootImage;
            DeviceTreeFinder = deviceTreeFinder;
            PreLoadDepth = preLoadDepth;
            DeferLoading = deferLoading;
        }

        /// <summary>
        /// A root with a device filter loads its whole hierarchy, so the filter sees every device,
        /// and hides the folders the filter leaves empty.
        /// </summary>
        public RootNodeConfiguration(string name, TreeNodeImages rootImage, DeviceTreeFinder deviceTreeFinder, IDeviceFilter deviceFilter, bool deferLoading = false)
            : this(name, rootImage, deviceTreeFinder, int.MaxValue, deferLoading)
        {
            DeviceFilter = deviceFilter;
            HideEmptyFolders = true;
        }

        public string Name { get; }

        public TreeNodeImages RootImage { get; }

        public DeviceTreeFinder DeviceTreeFinder { get; }

        public int PreLoadDepth { get; }

        public bool DeferLoading { get; }

        public IDeviceFilter DeviceFilter { get; }

        public bool HideEmptyFolders { get; }

        public Folder RootFolder { get; set; }
    }
}
