/*
 * Keeps at most one licence plate list window open for each toolbar instance. Activate makes and
 * shows a new window when there is none or the last one was disposed; otherwise it brings the open
 * window to the front. Close and Dispose both drop the window. An exception while opening goes to
 * the tracker instead of reaching the toolbar.
 */
using System;
using CameraAssistantExtension.ListManagement.LicensePlate.UI;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace CameraAssistantExtension.ListManagement.LicensePlate
{
    /// <summary>
    /// The licence plate tab's toolbar button: it opens the list window, or brings the open one to
    /// the front.
    /// </summary>
    internal class LpListToolbarPluginInstance : WorkSpaceToolbarPluginInstance, IDisposable
    {
        private LpListSmartClientWindow window;

        public override void Init(Item window)
        {
            Title = Resources.LpListsNode;
            Tooltip = Resources.LpListsNode;
            Icon = Resources.license_plate;
        }

        public override void Activate()
        {
            try
            {
                if (window == null || window.IsDisposed)
                {
                    window = new LpListSmartClientWindow { Text = Resources.LpListsNode };
                    // Clearing the field when the window closes means the next click opens a fresh
                    // window instead of activating a closed one.
                    window.FormClosed += (o, e) => window = null;
                    window.Show();
                }
                else
                {
                    window.Activate();
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }
        }

        public override void Close()
        {
            window?.Close();
            window = null;
        }

        public void Dispose()
        {
            window?.Dispose();
            window = null;
        }
    }
}
