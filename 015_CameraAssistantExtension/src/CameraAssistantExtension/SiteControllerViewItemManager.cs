/*
 * Supplies the detail view for a site-controller item to the VideoOS admin framework. The
 * framework asks it to build the user control, release it and validate it. It keeps one control
 * instance in a field, so building and releasing must alternate.
 */
using System;

using Telvonex.OptimizerCommon.Tracking;

using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;


using CameraAssistantExtension.SiteController;

namespace CameraAssistantExtension
{
    class SiteControllerViewItemManager : ItemManager, IDisposable
    {
        SiteControllerUserControl userControl;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// If the constructor throws, the error is tracked and the method returns whatever the
        /// field already held, which is null after a release.
        /// </summary>
        public override System.Windows.Forms.UserControl GenerateDetailUserControl()
        {
            try
            {
                userControl = new SiteControllerUserControl();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("System Overview Load Failed", ex);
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
            // Forces a full garbage collection once the control has been released.
            GC.Collect();
        }

        /// <summary>
        /// There is no validation or saving, so every call succeeds.
        /// </summary>
        public override bool ValidateAndSaveUserControl()
        {
            return true;
        }

        /// <summary>
        /// Disposes the control but keeps the field set; ReleaseUserControl is the only place that
        /// clears it.
        /// </summary>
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
    }
}
