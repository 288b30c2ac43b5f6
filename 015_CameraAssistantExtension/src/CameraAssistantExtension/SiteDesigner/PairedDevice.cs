/*
 * Pairs a device from the VMS with an item from the site design, and also keeps the VMS device's
 * user data as a hardware configuration item.
 */
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.SiteDesigner.Api;
using VideoOS.ConfigurationAPI;

namespace CameraAssistantExtension.SiteDesigner
{
    internal class PairedDevice
    {
        public PairedDevice(Device vmsDevice, SdItem designDevice)
        {
            Vms = vmsDevice;
            // The 'as' cast yields null when UserData is null or holds another type, so Hardware
            // can be null.
            Hardware = vmsDevice.UserData as ConfigurationItem;
            Design = designDevice;
        }

        public Device Vms { get; }

        public SdItem Design { get; }

        public ConfigurationItem Hardware { get; }
    }
}
