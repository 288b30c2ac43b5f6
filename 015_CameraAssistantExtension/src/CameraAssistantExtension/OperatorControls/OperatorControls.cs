/*
 * An item manager from the VideoOS admin API that builds the operator controls detail view each
 * time it is asked. When constructed with the restart flag, it shows a warning dialog the first
 * time a view is created. The last created control is kept in a field so that Dispose can release
 * it.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util;

using OpCtrls = CameraAssistantExtension.OperatorControls.UI.OperatorControlsUserControl;

namespace CameraAssistantExtension.OperatorControls
{
    public class OperatorControls : ItemManager, IDisposable
    {
        private UserControl userControl;
        private bool isRestartRequired;
        /// <summary>
        /// Set per instance once the dialog has closed, so later views on this manager skip it.
        /// </summary>
        private bool hasAlreadyShownRestartDialog = false;

        public OperatorControls(bool isRestartRequired)
        {
            this.isRestartRequired = isRestartRequired;
        }

        public override UserControl GenerateDetailUserControl()
        {

            // If the dialog throws, the new control is still returned and the flag stays false, so
            // the dialog is tried again next time. If creating the control throws, the previous
            // value of the field, possibly null, is returned.
            try
            {
                userControl = new OpCtrls { Dock = DockStyle.Fill };

                // this is done to ensure that the message is only displayed once when first time update of opctrls extension happens
                if (isRestartRequired && hasAlreadyShownRestartDialog == false)
                {
                    var dialog = new InfoDisplay(CameraAssistantExtension.Properties.Resources.OpCtrlsFirstTimeWarning);
                    // ShowDialog blocks until the user closes the dialog, so the flag is set only
                    // after it has been seen.
                    dialog.ShowDialog();
                    hasAlreadyShownRestartDialog = true;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            return userControl;
        }
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path releases the control; with false nothing is done here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                userControl?.Dispose();
            }
        }
    }
}
