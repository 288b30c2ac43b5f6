/*
 * Admin item manager that creates the account management control on demand and disposes it on
 * release. Fill does nothing and validation always returns true, so the work happens inside the
 * control itself.
 */
using VideoOS.Platform.Admin;
using System.Windows.Forms;

namespace CameraAssistantExtension.PasswordManagement
{
    public class PasswordManager : ItemManager, System.IDisposable
    {
        private UserControl userControl;

        public PasswordManager() { }

        public override UserControl GenerateDetailUserControl()
        {
            // A new control is made on each call; the field keeps only the latest one, which
            // release and Dispose act on.
            userControl = new AccountManagementUserControl();
            userControl.Dock = DockStyle.Fill;

            return userControl;
        }

        public override void ReleaseUserControl()
        {
            if (userControl != null)
            {
                userControl.Dispose();
                userControl = null;
            }

            System.GC.Collect();
        }

        public override void FillUserControl() { }

        public override bool ValidateAndSaveUserControl()
        {
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Unlike ReleaseUserControl, this leaves the field set after disposing the control.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && userControl != null)
            {
                userControl.Dispose();
            }
        }
    }
}
