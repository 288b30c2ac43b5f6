/*
 * Hosts the speaker settings control for the admin item framework. GenerateDetailUserControl
 * builds it with the restart flag and a change handler, ValidateAndSaveUserControl saves its
 * legacy settings, and Close saves metrics, disposes the control and clears the field.
 */
using CameraAssistantExtension.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using System;
using System.Web;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker.Legacy
{
	internal class SpeakerItemManager : ItemManager, IDisposable
	{
		SpeakerManagerUserControl userControl = null;
		private bool speakerManagerRequiresRestart;

		#region Constructors
		public SpeakerItemManager(bool speakerManagerRequiresRestart)
		{
			this.speakerManagerRequiresRestart = speakerManagerRequiresRestart;
        }

		#endregion

		#region Implement Methods

		public void Dispose() => Dispose(true);

		public override UserControl GenerateDetailUserControl()
		{
			try
			{
				// If the constructor throws, the error is tracked and the field keeps its earlier
				// value, which may be null, and that value is returned.
				userControl = new SpeakerManagerUserControl(speakerManagerRequiresRestart, ConfigurationChangedByUserHandler);
			}
			catch (Exception exc)
			{
				Tracker.Instance.TrackError("Speaker Manager Load Failed", exc);
			}
			return userControl;
		}

		public override void Close()
		{
			if (userControl != null)
			{
				try
				{
					// A failure to save metrics is tracked but doesn't stop the control from being
					// disposed below.
					userControl.SaveMetrics();
				}
				catch (Exception e)
				{
					Tracker.Instance.TrackException(e);
				}

				userControl.Dispose();
				userControl = null;
			}
			GC.Collect();
		}

		public override bool ValidateAndSaveUserControl()
		{
			// With no control built there is nothing to validate, so the save counts as
			// successful.
			return userControl?.TrySaveLegacyConfig() ?? true;
		}
        #endregion

        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
				{
					userControl?.Dispose();
                }           

                disposedValue = true;
            }
        }
    }
}
