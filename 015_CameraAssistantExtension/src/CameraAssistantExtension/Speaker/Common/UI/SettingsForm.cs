/*
 * Shows the master clip folder of an AudioConfiguration in a text box with a browse button, and
 * writes changes back into that same object. Typed text is written when the box loses focus, and a
 * browsed folder is written at once. Init must run before the user can edit, because both paths
 * write through the audioConfiguration field that Init sets.
 */
using System;
using System.Windows.Forms;
using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI;

namespace CameraAssistantExtension.Speaker.Common.UI
{
    /// <summary>
    /// The speaker manager's own settings: the folder of the audio clips that groups without a
    /// library of their own use. Edits go straight into the configuration; the caller saves it.
    /// </summary>
    public class SettingsForm : OptimizerForm
    {
        private readonly TextBox masterDirectoryTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly Button changeDirectoryButton = new Button { Text = "...", AutoSize = true };
        private readonly Button doneButton = new Button { Text = Resources.Ok, AutoSize = true, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
        private AudioConfiguration audioConfiguration;

        public SettingsForm()
        {
            Text = Resources.Settings;
            Width = 480;
            Height = 150;
            // Three rows hold the caption, the path with its browse button, and OK. The first
            // column takes whatever width the auto-sized second column leaves.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3, Padding = new Padding(10) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.Controls.Add(new Label { Text = Resources.AudioClipLibraryDefault, AutoSize = true }, 0, 0);
            layout.Controls.Add(masterDirectoryTextBox, 0, 1);
            layout.Controls.Add(changeDirectoryButton, 1, 1);
            layout.Controls.Add(doneButton, 1, 2);
            Controls.Add(layout);
            // Enter presses OK, and OK's DialogResult closes the form with OK when it was opened
            // with ShowDialog.
            AcceptButton = doneButton;

            changeDirectoryButton.Click += ChangeDirectoryButton_Click;
            // Typed text is copied into the configuration only when focus leaves the box, not on
            // every keystroke.
            masterDirectoryTextBox.Leave += (s, e) => audioConfiguration.MasterDirectory = masterDirectoryTextBox.Text;
        }

        public void Init(AudioConfiguration audioConfigurationIn)
        {
            audioConfiguration = audioConfigurationIn;
            masterDirectoryTextBox.Text = audioConfiguration.MasterDirectory;
        }

        private void ChangeDirectoryButton_Click(object sender, EventArgs e)
        {
            var folderBrowserDialog = new FolderBrowserDialog { ShowNewFolderButton = true, SelectedPath = audioConfiguration.MasterDirectory };
            // On cancel, the configuration and the text box are left as they were.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                audioConfiguration.MasterDirectory = folderBrowserDialog.SelectedPath;
                // The box is refilled from the configuration, so both show the chosen path.
                masterDirectoryTextBox.Text = audioConfiguration.MasterDirectory;
            }
        }
    }
}
