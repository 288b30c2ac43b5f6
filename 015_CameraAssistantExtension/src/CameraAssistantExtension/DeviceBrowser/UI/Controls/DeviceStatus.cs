/*
 * Declares the states that a device can be reported in.
 */
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.ConfigurationApi.ClientService;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls;
using System.ServiceModel;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    enum DeviceStatus
    {
        /// <summary>
        /// Unknown is zero, so it is the default value of an unassigned DeviceStatus.
        /// </summary>
        Unknown,
        Online,
        CanOnboard,
        Onboarded,
        Offline,
        Disabled
    }
}
