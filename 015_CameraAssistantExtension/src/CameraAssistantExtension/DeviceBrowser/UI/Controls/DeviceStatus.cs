using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.UI.Controls;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.ConfigurationApi.ClientService;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls;
using CameraAssistantExtension.Administration.EmbeddedFiles;
using System.ServiceModel;
using VideoOS.Platform.ConfigurationItems.Events;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// Status shown for a device in the browser. Unknown is the default value.
    /// </summary>
    enum DeviceStatus
    {
        Unknown,
        Online,
        CanOnboard,
        Onboarded,
        Offline,
        Disabled
    }
}
