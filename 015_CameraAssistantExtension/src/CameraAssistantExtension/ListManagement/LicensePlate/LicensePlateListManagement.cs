/*
 * Supplies the detail pane for license plate list management: GenerateDetailUserControl builds a
 * docked LpListManagementUserControl and keeps it in a field, and Dispose later releases that same
 * control.
 */
using System;
using System.Windows.Forms;
using CameraAssistantExtension.ListManagement.LicensePlate.UI;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.ListManagement.LicensePlate
{
    public class LicensePlateListManagement : ItemManager, IDisposable
    {
        private UserControl userControl;

        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                userControl = new LpListManagementUserControl
                {
                    Dock = DockStyle.Fill,
                };
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackException(e);
            }

            // If construction throws, the exception is tracked and the control from an earlier
            // call is returned instead, or null on the first call.
            return userControl;
        }

        #region unmanaged resource dispose pattern
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.userControl != null)
                {
                    this.userControl.Dispose();
                }
            }
        }

        #endregion
    }
}
