/*
 * Registers the web view as a view item type in the client. It gives the platform a fixed
 * identifier, a name and an icon, and it hands out a new manager for each item. If building a
 * manager fails, the error is tracked and null is returned.
 */
using System;
using System.Drawing;
using Telvonex.ApplicationTracking;
using CameraAssistantExtension.WebView;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.WebView
{
    public class TelvonexWebViewItemPlugin : ViewItemPlugin
    {
        /// <summary>
        /// A constant Guid lets saved views find this item type again.
        /// </summary>
        public override Guid Id
            => new Guid("B2B2650A-7415-475C-BEC3-4938EE0D473F");

        public override Image Icon
            => GetThemedIcon();

        public override string Name
            => Properties.Resources.WebViewPluginTitle;

        public override void Init()
        {
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            try
            {
                return new TelvonexWebViewItemManager();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
                return null;
            }
        }

        public Image GetThemedIcon()
        {
            return Properties.Resources.WebView_16x16;
        }

        public override void Close()
        {
        }
    }
}
