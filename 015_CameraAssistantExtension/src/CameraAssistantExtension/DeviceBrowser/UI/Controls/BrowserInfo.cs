/*
 * Pairs a pooled web browser with an in-use flag for ApplicationTabControl. Each new instance
 * initializes the engine with the cache path, then creates a themed browser marked as used.
 */
using Telvonex.WebBrowser.Client;
using CameraAssistantExtension.DeviceBrowser.CameraAssistant;
using Telvonex.OptimizerCommon.UI;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    internal class BrowserInfo
    {
        public BrowserInfo(Theme theme, string cachePath)
        {
            WebBrowserEngine.Init(cachePath);
            Browser = WebBrowserEngine.CreateNew();
            Browser.ApplyTheme(theme.ThemeHint == ThemeHint.Dark);
            IsUsed = true;
        }

        internal WebBrowserControl Browser { get; set; }
        internal bool IsUsed { get; set; }
    }
}
