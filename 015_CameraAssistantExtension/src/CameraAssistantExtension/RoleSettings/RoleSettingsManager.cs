/*
 * Supplies the detail control for a role settings admin item. Without the restart flag, each call
 * builds a new RoleSettingsUserControl. With it, the first call shows a warning dialog and every
 * call returns the held control, which that path never creates. ReleaseUserControl and Dispose
 * both dispose the held control, but only ReleaseUserControl clears the reference. The fill and
 * validate steps do nothing and report success.
 */
using Telvonex.OptimizerCommon.UI.Elements;
using CameraAssistantExtension.RoleSettings.UI;
using CameraAssistantExtension.Properties;
using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace CameraAssistantExtension.RoleSettings
{
    public class RoleSettingsManager : ItemManager, IDisposable
    {
        private UserControl userControl;
        /// <summary>
        /// Fixed at construction; when true, GenerateDetailUserControl never builds the settings
        /// control.
        /// </summary>
        private readonly bool isRestartRequired;
        /// <summary>
        /// Limits the restart warning to one showing per manager instance instead of one per call.
        /// </summary>
        private bool hasAlreadyShownRestartDialog = false;

        public RoleSettingsManager(bool isRestartRequired)
        {
            this.isRestartRequired = isRestartRequired;
        }

        public override UserControl GenerateDetailUserControl()
        {
            try
            {
                if (isRestartRequired)
                {
                    if (!hasAlreadyShownRestartDialog)
                    {
                        InfoDisplay restartDlg = new InfoDisplay(Resources.RoleSettingsFirstTimeWarning);
                        restartDlg.ShowDialog();
                        hasAlreadyShownRestartDialog = true;
                    }
                    return this.userControl;
                }

                // Each call replaces the reference with a new control, and the control held before
                // is not disposed here.
                this.userControl = new RoleSettingsUserControl();
                this.userControl.Dock = DockStyle.Fill;
            }
            catch (Exception e)
            {
                // The exception is tracked and swallowed, so the caller still gets whatever
                // control is held, which may be null.
                Tracker.Instance.TrackException(e);
            }
            return this.userControl;
        }

        public override void ReleaseUserControl()
        {
            if (this.userControl != null)
            {
                this.userControl.Dispose();
                this.userControl = null;
            }
            System.GC.Collect();
        }

        public override void FillUserControl()
        {
            return;
        }

        public override bool ValidateAndSaveUserControl()
        {
            return true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the control but leaves the reference set, unlike ReleaseUserControl.
        /// </summary>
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
    }
}
