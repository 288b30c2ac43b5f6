/*
 * Supplies the detail panel for the audio manager item in the platform's admin item framework.
 * GenerateDetailUserControl creates an AudioManagerEdgeControl and keeps it in a single field.
 * ReleaseUserControl, Close and Dispose each dispose that control when the field is set.
 * ReleaseUserControl and Close also clear the field and force a garbage collection, so the next
 * GenerateDetailUserControl call builds a new control.
 */
using Telvonex.LoggerRegistryConfig;

using VideoOS.Platform.Admin;
using System;
using System.Windows.Forms;
using CameraAssistantExtension.AudioManagerEdge.Admin.Forms;
using Telvonex.OptimizerCommon.Tracking;

namespace CameraAssistantExtension.AudioManagerEdge.Admin
{
    class AudioItemManager : ItemManager, IDisposable
    {
        /// <summary>
        /// Holds the one live detail control; it is null before the first GenerateDetailUserControl
        /// call and after ReleaseUserControl or Close.
        /// </summary>
        private AudioManagerEdgeControl userControl;

        public void Dispose()
        {
               // Call the Dispose helper method
            Dispose(true);

        }

        public override System.Windows.Forms.UserControl GenerateDetailUserControl()
        {
            try
            {
                userControl = new AudioManagerEdgeControl();
                
                         
            }
            catch (Exception ex)
            {
                // If the constructor throws, the field is not reassigned, so the method returns
                // whatever control it already held, which may be null.
                Tracker.Instance.TrackError("Audio Manager Edge Load Failed", ex);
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
            GC.Collect();
        }

        public override bool ValidateAndSaveUserControl()
        {
            if (userControl != null)
            {
                try
                {

                }
                catch(Exception generalException)
                {
                    Log.Error("Error occurred: ", generalException);
                }
            }
            // Reports success in every case, so callers never see a failed save from this manager.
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
                    Tracker.Instance.TrackException(ex);
                }

                userControl.Dispose();
                userControl = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Cleanup runs only when disposing is true; the control is disposed here but the field
        /// stays set, unlike in ReleaseUserControl and Close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

            // Uses if (disposing) to clean up what you have created, when you use a dispose pattern.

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
