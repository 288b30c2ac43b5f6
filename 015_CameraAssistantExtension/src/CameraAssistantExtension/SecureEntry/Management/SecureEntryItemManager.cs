/*
 * Connects a secure-entry detail view to the VideoOS administration host. Init sets up the door
 * license handler through an XProtectLicenseManager, and Close shuts that handler down.
 * GenerateDetailUserControl builds the embedded control, and ReleaseUserControl or Dispose tears
 * it down. The single userControl field is the state these methods share.
 */
using CameraAssistantExtension.SecureEntry.Services.License;
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.SecureEntry.Management
{
    // https://doc.developer.milestonesys.com/html/index.html?base=plugins/administration_plugins.html&tree=tree_9.html
    // Minimum ItemManager for additional views
    internal class SecureEntryItemManager : ItemManager, IDisposable
    {
        /// <summary>
        /// Holds the control last handed to the host. It is null before the first successful
        /// generation and again after ReleaseUserControl.
        /// </summary>
        private UserControl userControl;
        public override void Init()
        {
            InitLicenseManagement();
        }

        public override void Close()
        {
            DoorLicenseHandler.Instance.Close();
        }

        // This method provides the Milestone management interface (e.g. Management Client) with a user control
        // that the management interface will embed inside of it.
        public override UserControl GenerateDetailUserControl()
        {
            // If the wrapper constructor throws, the exception is tracked and the field keeps its
            // previous value, so the host receives null or an earlier control.
            try
            {
                userControl = new SecureEntryUserControlWrapper();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return userControl;
        }

        public override void ReleaseUserControl()
        {
            if (userControl != null)
            {
                userControl.Dispose();
                // Clearing the field lets a later Dispose skip a control that is already disposed.
                userControl = null;
            }
            // A full garbage collection is forced after every release, even when no control was
            // held.
            GC.Collect();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (userControl != null)
                {
                    userControl.Dispose();
                }
            }
        }

        private void InitLicenseManagement()
        {
            // Failures here are tracked rather than rethrown, so Init still completes when license
            // setup fails.
            try
            {
                IVmsLicenseManager vmsLicenseManager = new XProtectLicenseManager();
                DoorLicenseHandler.Instance.Init(vmsLicenseManager);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Secure Entry License Management Error", ex);
            }
        }
    }
}
