/*
 * Shows a fixed-size dialog with one check box bound to the system upgrade settings. The
 * constructor loads the stored settings, or a default object when nothing is stored or the load
 * gives null, and copies the flag into the check box. Only the OK button's Click handler writes
 * the check box back into that same settings object and saves it, so Cancel, Escape or closing the
 * window leave the store as it was.
 */
using System;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.Persistence.Stores;

namespace CameraAssistantExtension.SystemOverview
{
    /// <summary>
    /// The system's upgrade settings, kept in the shared upgrade settings store; OK saves them.
    /// </summary>
    internal class UpgradeSettingsForm : Form
    {
        /// <summary>
        /// The store and the settings object live as long as the form, so the Click handler saves
        /// the object the constructor loaded.
        /// </summary>
        private readonly SystemUpgradeSettingsStore store = new SystemUpgradeSettingsStore();
        private readonly SystemUpgradeSettings settings;
        private readonly CheckBox checkBoxDisableNotifications = new CheckBox();

        public UpgradeSettingsForm()
        {
            // A store never saved yet starts with notifications on.
            settings = (store.Exists ? store.Load() : null) ?? new SystemUpgradeSettings();

            Text = Resources.UpgradeSettings;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(360, 110);

            checkBoxDisableNotifications.Text = Resources.DisableUpgradeNotifications;
            checkBoxDisableNotifications.Checked = settings.DisableUpgradeNotifications;
            checkBoxDisableNotifications.SetBounds(16, 16, 330, 24);

            var buttonOk = new Button { Text = Resources.Ok, DialogResult = DialogResult.OK };
            buttonOk.SetBounds(176, 70, 80, 26);
            buttonOk.Click += ButtonOk_Click;
            var buttonCancel = new Button { Text = Resources.Cancel, DialogResult = DialogResult.Cancel };
            buttonCancel.SetBounds(264, 70, 80, 26);

            Controls.AddRange(new Control[] { checkBoxDisableNotifications, buttonOk, buttonCancel });
            // Enter clicks the OK button, which raises Click and so saves, while Escape goes to
            // Cancel, which saves nothing.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // Only this one flag is copied back, so any other values in the loaded settings object
            // are saved again as they were loaded.
            settings.DisableUpgradeNotifications = checkBoxDisableNotifications.Checked;
            store.Save(settings);
        }
    }
}
