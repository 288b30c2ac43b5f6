/*
 * Gives the admin tree the Secure Entry detail panel. GenerateDetailUserControl builds a
 * SecureEntryUserControlWrapper and keeps it in one field. ReleaseUserControl or Dispose later
 * disposes that same control.
 */
using CameraAssistantExtension.SecureEntry.UI;
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.SecureEntry
{
    class SecureEntryItemManager : ItemManager, IDisposable
    {
        UserControl userControl;

        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                // If construction throws, the exception is tracked and whatever the field held
                // before is returned, which is null on the first call.
                userControl = new SecureEntryUserControlWrapper();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
            return userControl;
        }

        public override void ReleaseUserControl()
        {
            if (userControl != null)
            {
                userControl.Dispose();
                userControl = null;
            }
            // Forces a full garbage collection after the panel is released.
            GC.Collect();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unlike ReleaseUserControl, this leaves the field set after disposing the
                // control.
                if (userControl != null)
                    userControl.Dispose();
            }
        }

        #endregion
    }
}
