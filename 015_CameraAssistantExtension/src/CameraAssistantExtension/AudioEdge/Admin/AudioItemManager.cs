/*
 * Supplies and tears down the detail control for an audio edge admin item.
 * GenerateDetailUserControl creates an AudioManagerEdgeControl and stores it in the single
 * userControl field. ReleaseUserControl, Close and Dispose each dispose whatever that field holds.
 * Release and Close also clear the field and force a garbage collection, so a later Generate call
 * starts from a fresh control.
 */
using System;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using CameraAssistantExtension.AudioEdge.Admin.Forms;
using VideoOS.Platform.Admin;
using CameraAssistantExtension.AudioEdge.Admin.AudioSiteApi;

namespace CameraAssistantExtension.AudioEdge.Admin
{
    internal class AudioItemManager : ItemManager, IDisposable
    {
        private AudioManagerEdgeControl userControl;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// If the constructor throws, the error is tracked and the field keeps its earlier value,
        /// which is returned: null if no control was created before.
        /// </summary>
        public override System.Windows.Forms.UserControl GenerateDetailUserControl()
        {
            try
            {
                userControl = new AudioManagerEdgeControl();
            }
            catch (Exception ex)
            {
                Telvonex.OptimizerCommon.Tracking.Tracker.Instance.TrackError("Audio Manager Edge Load Failed", ex);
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

            // Runs a garbage collection even when there was no control to dispose.
            GC.Collect();
        }

        public override bool ValidateAndSaveUserControl()
        {
            if (userControl != null)
            {
                try
                {
                }
                catch (Exception e)
                {
                    Log.Error("Error occurred: ", e);
                }
            }

            // Always reports success, so saving never blocks on this control.
            return true;
        }

        public override void Close()
        {
            if (userControl != null)
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Telvonex.OptimizerCommon.Tracking.Tracker.Instance.TrackException(ex);
                }

                userControl.Dispose();
                userControl = null;
            }

            GC.Collect();
        }

        /// <summary>
        /// Unlike ReleaseUserControl and Close, this disposes the control but leaves the field
        /// pointing at it.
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
