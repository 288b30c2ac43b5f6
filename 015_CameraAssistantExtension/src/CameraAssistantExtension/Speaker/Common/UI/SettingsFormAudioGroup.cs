/*
 * WinForms dialog that edits one AudioGroup in place. Init must run after construction with the
 * group and its configuration; it captures the master directory, sets the title and checkbox, then
 * derives the library display. Every handler writes straight into the shared group object, so
 * edits apply as they happen. UpdateAudioClipLibraryUI re-derives the label and text box from
 * whether MediaDirectory is null, where null means the group follows the master directory.
 */
using Telvonex.ApplicationTracking;
using System;
using System.ComponentModel;
using System.Windows.Forms;

using CameraAssistantExtension.Properties;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioLegacyConfig;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.Speaker.Common.UI
{
    /// <summary>
    /// Represents the ui element to edit a single audioGroup
    /// and open the ui file dialog to look for a media directory
    /// </summary>
    public class SettingsFormAudioGroup : OptimizerForm
    {
        #region private and protected fields

        /// <summary>
        /// Shared with the caller; handlers change it directly rather than on close.
        /// </summary>
        private AudioGroup _audioGroup;
        /// <summary>
        /// Copied once in Init, so later changes to the configuration's master directory are not
        /// shown.
        /// </summary>
        private string _globalAudioClipDirectory;
        private System.Windows.Forms.TextBox MasterDirectoryTextBox;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel MediaDirectoryOption;
        private TableLayoutPanel DefaultAndDone;
        private Button DefaultButton;
        private Label libraryLabel;
        private TableLayoutPanel ShowInListOptions;
        private CheckBox ShowInListCheckBox;
        private Button ChangeDirectoryButton;
        private global::System.ComponentModel.IContainer components = null;
        #endregion

        public SettingsFormAudioGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the form and determine what the library source is
        /// </summary>
        public void Init(AudioGroup audioGroupIn, AudioConfiguration audioConfiguration)
        {
            this._audioGroup = audioGroupIn;

            this._globalAudioClipDirectory = audioConfiguration.MasterDirectory;

            Text = $"{Resources.Settings} - {_audioGroup.Name}";

            // Starts the icon in its normal color so it matches what MouseLeave restores.
            ChangeDirectoryButton.Image = ImageManipulator.Colorize(ChangeDirectoryButton.Image, AudioThemeColors.NormalButtonState);

            // Assigning Checked raises CheckedChanged when the value differs, which writes the
            // same value back to the group.
            ShowInListCheckBox.Checked = _audioGroup.ShowInSidePanelList;

            // Needs both fields set above, as it reads the group and the captured master path.
            UpdateAudioClipLibraryUI();
        }

        private void UpdateAudioClipLibraryUI()
        {
            // Null selects the default library. The master path is shown but the box is disabled,
            // so its Leave handler cannot overwrite it.
            if (_audioGroup.MediaDirectory == null)
            {
                libraryLabel.Text = Resources.AudioClipLibraryDefault;
                MasterDirectoryTextBox.Text = _globalAudioClipDirectory;
                MasterDirectoryTextBox.Enabled = false;
            }
            else
            {
                libraryLabel.Text = Resources.AudioClipLibraryCurrent;
                MasterDirectoryTextBox.Text = _audioGroup.MediaDirectory;
                MasterDirectoryTextBox.Enabled = true;
            }
        }

        private void AcceptButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Button_MouseEnter(object sender, EventArgs e)
        {
            //change color of button
            Button btn = sender as Button;
            // Recolors the current image for hover; these handlers are wired only to
            // ChangeDirectoryButton.
            btn.Image = ImageManipulator.Colorize(btn.Image, AudioThemeColors.HoverButtonState);
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            //change color of button
            Button btn = sender as Button;
            btn.Image = ImageManipulator.Colorize(btn.Image, AudioThemeColors.NormalButtonState);
        }

        private void ChangeDirectoryButton_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog { ShowNewFolderButton = true, SelectedPath = _audioGroup.MediaDirectory };

            // Cancel leaves the group unchanged.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this._audioGroup.MediaDirectory = folderBrowserDialog.SelectedPath;
                UpdateAudioClipLibraryUI();
            }
        }

        private void DefaultButton_Click(object sender, EventArgs e)
        {
            // Asks before reverting; only Yes resets.
            var result = MessageBox.Show(Resources.DefaultSettingsMessage, Resources.DefaultSettingsCaption, MessageBoxButtons.YesNo);

            if (result == DialogResult.Yes)
            {
                // Clearing to null switches back to the master directory, which is shown read-only
                // after the refresh.
                this._audioGroup.MediaDirectory = null;
                UpdateAudioClipLibraryUI();
            }
        }

        private void MasterDirectoryTextBox_Leave(object sender, EventArgs e)
        {
            // Stores the text as typed, so an empty box yields an empty string, which still counts
            // as a custom directory since only null means default.
            this._audioGroup.MediaDirectory = MasterDirectoryTextBox.Text;
            UpdateAudioClipLibraryUI();
        }

        private void ShowInListCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this._audioGroup.ShowInSidePanelList = ShowInListCheckBox.Checked;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so this check keeps disposal from
            // throwing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsFormAudioGroup));
            this.MasterDirectoryTextBox = new System.Windows.Forms.TextBox();
            this.ChangeDirectoryButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.libraryLabel = new System.Windows.Forms.Label();
            this.MediaDirectoryOption = new System.Windows.Forms.TableLayoutPanel();
            this.ShowInListOptions = new System.Windows.Forms.TableLayoutPanel();
            this.ShowInListCheckBox = new System.Windows.Forms.CheckBox();
            this.DefaultAndDone = new System.Windows.Forms.TableLayoutPanel();
            this.DefaultButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.MediaDirectoryOption.SuspendLayout();
            this.ShowInListOptions.SuspendLayout();
            this.DefaultAndDone.SuspendLayout();
            this.SuspendLayout();
            // 
            // MasterDirectoryTextBox
            // 
            resources.ApplyResources(this.MasterDirectoryTextBox, "MasterDirectoryTextBox");
            this.MasterDirectoryTextBox.Name = "MasterDirectoryTextBox";
            this.MasterDirectoryTextBox.Leave += new System.EventHandler(this.MasterDirectoryTextBox_Leave);
            // 
            // ChangeDirectoryButton
            // 
            resources.ApplyResources(this.ChangeDirectoryButton, "ChangeDirectoryButton");
            this.ChangeDirectoryButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChangeDirectoryButton.FlatAppearance.BorderSize = 0;
            this.ChangeDirectoryButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.ChangeDirectoryButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.ChangeDirectoryButton.Name = "ChangeDirectoryButton";
            this.ChangeDirectoryButton.UseVisualStyleBackColor = false;
            this.ChangeDirectoryButton.Click += new System.EventHandler(this.ChangeDirectoryButton_Click);
            this.ChangeDirectoryButton.MouseEnter += new System.EventHandler(this.Button_MouseEnter);
            this.ChangeDirectoryButton.MouseLeave += new System.EventHandler(this.Button_MouseLeave);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.libraryLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.MediaDirectoryOption, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ShowInListOptions, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.DefaultAndDone, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // libraryLabel
            // 
            resources.ApplyResources(this.libraryLabel, "libraryLabel");
            this.libraryLabel.Name = "libraryLabel";
            // 
            // MediaDirectoryOption
            // 
            resources.ApplyResources(this.MediaDirectoryOption, "MediaDirectoryOption");
            this.MediaDirectoryOption.Controls.Add(this.MasterDirectoryTextBox, 0, 0);
            this.MediaDirectoryOption.Controls.Add(this.ChangeDirectoryButton, 1, 0);
            this.MediaDirectoryOption.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
            this.MediaDirectoryOption.Name = "MediaDirectoryOption";
            // 
            // ShowInListOptions
            // 
            resources.ApplyResources(this.ShowInListOptions, "ShowInListOptions");
            this.ShowInListOptions.Controls.Add(this.ShowInListCheckBox, 0, 0);
            this.ShowInListOptions.Name = "ShowInListOptions";
            // 
            // ShowInListCheckBox
            // 
            resources.ApplyResources(this.ShowInListCheckBox, "ShowInListCheckBox");
            this.ShowInListCheckBox.Name = "ShowInListCheckBox";
            this.ShowInListCheckBox.UseVisualStyleBackColor = true;
            this.ShowInListCheckBox.CheckedChanged += new System.EventHandler(this.ShowInListCheckBox_CheckedChanged);
            // 
            // DefaultAndDone
            // 
            resources.ApplyResources(this.DefaultAndDone, "DefaultAndDone");
            this.DefaultAndDone.Controls.Add(this.DefaultButton, 0, 0);
            this.DefaultAndDone.Name = "DefaultAndDone";
            // 
            // DefaultButton
            // 
            this.DefaultButton.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.DefaultButton, "DefaultButton");
            this.DefaultButton.Name = "DefaultButton";
            this.DefaultButton.UseVisualStyleBackColor = true;
            this.DefaultButton.Click += new System.EventHandler(this.DefaultButton_Click);
            // 
            // SettingsFormAudioGroup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsFormAudioGroup";
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.MediaDirectoryOption.ResumeLayout(false);
            this.MediaDirectoryOption.PerformLayout();
            this.ShowInListOptions.ResumeLayout(false);
            this.ShowInListOptions.PerformLayout();
            this.DefaultAndDone.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
