/*
 * Hosts the camera assistant configuration control in the admin tree and keeps its install-state
 * list alive between control lifetimes. ReleaseUserControl copies the states out of the control
 * before disposing it, and the next GenerateDetailUserControl pushes that cached list into the new
 * control. Get and Set go to the live control when one exists and to the cache otherwise. Load
 * failures are tracked, and the browser load error dialog appears at most once per control
 * lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Elements;
using CameraAssistantExtension.Admin.CameraAssistant.Forms;
using CameraAssistantExtension.DeviceBrowser;
using CameraAssistantExtension.Properties;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.Admin.CameraAssistant
{
	internal class CameraAssistantItemManager : ItemManager, IAcapInfoHandler, IDisposable
	{
        #region Private fields

        private CameraAssistantConfigUserControl userControl;

        private IList<AcapInstallState> acapInstallStates;

		private bool disposed = false;

		/// <summary>
		/// Set by the first load error dialog and cleared in ReleaseUserControl, so repeated
		/// failures before a release show a single dialog.
		/// </summary>
		private bool isErrorShown = false;
		#endregion

		public CameraAssistantItemManager()
		{
		}

		#region IDisposable implementation

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion

		#region ItemManager methods

		public override void FillUserControl()
		{
		}

		public override System.Windows.Forms.UserControl GenerateDetailUserControl()
		{
			try
			{
                userControl = new CameraAssistantConfigUserControl();

                // Restores the states saved by the last release; on the first call the cache is
                // still null and nothing is passed.
                if (acapInstallStates != null) userControl.SetAcapInstallStates(acapInstallStates);
			}
			catch (Exception ex)
			{
				// The inner exception of a TrackingException is what gets classified and tracked
				// below.
				if (ex is TrackingException)
					ex = ex.InnerException;
				if (ex is FileNotFoundException || ex is FileLoadException || ex is RemotingException)
				{
                    Tracker.Instance.TrackError("Load Chromium Failure", ex,
                        "OSVersion: " + Environment.OSVersion.VersionString);
					if (!isErrorShown)
					{
						isErrorShown = true;
						var infoWindow = new InfoDisplay(Resources.WebBrowserLoadError);
						infoWindow.ShowDialog();
					}
				}
                else
                {
                    Tracker.Instance.TrackException(ex);
                }
            }
			// If the constructor threw, the field is not reassigned, so this returns what it held
			// before, which is null after a release.
			return userControl;
		}

		public override void ReleaseUserControl()
		{
			if (userControl != null)
			{
                // Read before Dispose so the states survive into the next generated control.
                acapInstallStates = userControl.GetAcapInstallStates();
				userControl.Dispose();
				userControl = null;
			}
			isErrorShown = false;
			GC.Collect();
		}

        #endregion

        #region IAcapInfoHandler implementation

        public IList<AcapInstallState> GetAcapInstallStates()
        {
            if (userControl != null) return userControl.GetAcapInstallStates();

            return acapInstallStates;
        }

        public void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList)
        {
            acapInstallStates = acapInstallStateList;

            if (userControl != null) userControl.SetAcapInstallStates(acapInstallStates);
        }

        #endregion

        #region protected or internal methods

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing.
            if (!disposed)
            {
                if (disposing) userControl?.Dispose();

                disposed = true;
            }
        }

        #endregion
    }
}
