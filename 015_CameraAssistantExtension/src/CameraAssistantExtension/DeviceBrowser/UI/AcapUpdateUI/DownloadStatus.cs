/*
 * States of an application update download; each value's Description attribute holds its display
 * text, e.g. Processing reads "Downloading...".
 */
using System.ComponentModel;

namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
    public enum DownloadStatus
    {
        [Description("Device up to date")]
        Ready,
        [Description("Downloading...")]
        Processing,
        [Description("Device updated")]
        Done,
        [Description("Download failed")]
        Error
    }
}
