using System;
using CameraAssistantExtension.DeviceBrowser.CameraAssistant;

namespace CameraAssistantExtension.DeviceBrowser
{
    /// <summary>
    /// Builds the device browser of the given type. Only the camera assistant's browser exists.
    /// </summary>
    internal class DeviceBrowserFactory : IDeviceBrowserFactory
    {
        public IDeviceBrowser Create(DeviceBrowserType type)
        {
            switch (type)
            {
                case DeviceBrowserType.CameraAssistant:
                    return new CameraAssistantDeviceBrowser();
                default:
                    throw new ArgumentException("Unsupported device browser type: " + type, nameof(type));
            }
        }
    }
}
