/*
 * Supplies the detail control for metadata configuration to the admin item framework and disposes
 * that control when the manager is disposed.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.Metadata
{
    internal class MetadataConfigurationItemManager : ItemManager, System.IDisposable
    {
        /// <summary>
        /// Each call creates a new wrapper and keeps only the latest one. If construction throws,
        /// the exception is tracked and the previously created control, or null, is returned.
        /// </summary>
        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                userControl = new MetadataConfigurationUserControlWrapper();
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc);
            }

            return userControl;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && userControl != null)
            {
                userControl.Dispose();
            }
        }

        private MetadataConfigurationUserControlWrapper userControl = null;
    }
}
