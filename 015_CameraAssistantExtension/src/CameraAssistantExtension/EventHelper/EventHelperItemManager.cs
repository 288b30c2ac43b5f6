using System;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.EventHelper
{
    /// <summary>
    /// Admin node of the device events: its detail control lists the devices' event topics, their
    /// subscriptions and when each was last seen.
    /// </summary>
    internal class EventHelperItemManager : ItemManager, IDisposable
    {
        private EventHelperUserControlWrapper userControl;

        public void Dispose()
        {
            this.Dispose(true);
        }

        public override System.Windows.Forms.UserControl GenerateDetailUserControl()
        {
            try
            {
                // On failure the previous control (or null) is returned.
                this.userControl = new EventHelperUserControlWrapper();
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e, "Event Helper Load Failed", null, null);
            }

            return this.userControl;
        }

        public override void ReleaseUserControl()
        {
            if (this.userControl != null)
            {
                this.userControl.Dispose();
                this.userControl = null;
            }
        }

        public override bool ValidateAndSaveUserControl()
        {
            // Subscriptions are saved as they are changed.
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.userControl != null)
            {
                this.userControl.Dispose();
            }
        }
    }
}
