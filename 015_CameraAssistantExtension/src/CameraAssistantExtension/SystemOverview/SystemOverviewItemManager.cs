/*
 * Serves as the item manager for the system overview page. It creates the detail user control on
 * request and reports any failure in its constructor to Tracker. It disposes of that control when
 * it is released, and saving always succeeds because the page holds nothing to store.
 */
using System;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.SystemOverview
{
    internal class SystemOverviewItemManager : ItemManager, IDisposable
    {
        private SystemOverviewUserControl userControl;

        /// <summary>
        /// Releases the user control held by this ItemManager.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
        }

        public override System.Windows.Forms.UserControl GenerateDetailUserControl() {
            try {
                // If the constructor throws, the field keeps its previous value, which is null on
                // the first call, and that value is returned.
                this.userControl = new SystemOverviewUserControl();
            } catch (Exception e) {
                Tracker.Instance.TrackException(e, "System Overview Load Failed", null, null);
            }

            return this.userControl;
        }

        public override void ReleaseUserControl() {
            if (this.userControl != null) {
                this.userControl.Dispose();
                this.userControl = null;
            }

            // Forces a garbage collection right after the control is disposed and its reference
            // dropped.
            GC.Collect();
        }

        public override bool ValidateAndSaveUserControl() {
            // Nothing is validated or stored, so every save reports success.
            return true;
        }

        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                // Unlike ReleaseUserControl, this keeps the field set after disposing of the
                // control.
                if (this.userControl != null) {
                    this.userControl.Dispose();
                }
            }
        }
    }
}
