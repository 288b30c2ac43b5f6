/*
 * A device browser exposes its user control and current selection, and accepts a device filter and
 * a light or dark theme.
 */
using Telvonex.OptimizerCommon.Util;
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser
{
    internal interface IDeviceBrowser
    {
        UserControl UserControl { get; }
        Device SelectedDevice { get; }

        void SetFilter(IDeviceFilter deviceFilter);

        void SetTheme(ThemeType themeType);
    }
}
