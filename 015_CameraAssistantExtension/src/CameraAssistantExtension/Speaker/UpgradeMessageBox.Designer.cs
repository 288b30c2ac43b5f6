using System.Windows.Forms;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker
{
    partial class UpgradeMessageBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeMessageBox));
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.FirmwareRequirementLabel = new System.Windows.Forms.Label();
            this.UpgradePromptLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.UpgradePromptLabel = new System.Windows.Forms.Label();
            this.DialogChoicePanel = new System.Windows.Forms.TableLayoutPanel();
            this.ConfirmUpgradeButton = new System.Windows.Forms.Button();
            this.CancelUpgradeButton = new System.Windows.Forms.Button();
            this.AudioEdgeInfoSmartLinkLabel = new Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel();
            this.MainLayoutPanel.SuspendLayout();
            this.UpgradePromptLayoutPanel.SuspendLayout();
            this.DialogChoicePanel.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Controls.Add(this.FirmwareRequirementLabel, 0, 3);
            this.MainLayoutPanel.Controls.Add(this.UpgradePromptLayoutPanel, 0, 2);
            this.MainLayoutPanel.Controls.Add(this.AudioEdgeInfoSmartLinkLabel, 0, 0);
            this.MainLayoutPanel.Name = "MainLayoutPanel";

            resources.ApplyResources(this.FirmwareRequirementLabel, "FirmwareRequirementLabel");
            this.FirmwareRequirementLabel.Name = "FirmwareRequirementLabel";

            resources.ApplyResources(this.UpgradePromptLayoutPanel, "UpgradePromptLayoutPanel");
            this.UpgradePromptLayoutPanel.Controls.Add(this.UpgradePromptLabel, 0, 0);
            this.UpgradePromptLayoutPanel.Controls.Add(this.DialogChoicePanel, 0, 1);
            this.UpgradePromptLayoutPanel.Name = "UpgradePromptLayoutPanel";

            resources.ApplyResources(this.UpgradePromptLabel, "UpgradePromptLabel");
            this.UpgradePromptLabel.Name = "UpgradePromptLabel";

            resources.ApplyResources(this.DialogChoicePanel, "DialogChoicePanel");
            this.DialogChoicePanel.Controls.Add(this.ConfirmUpgradeButton, 0, 0);
            this.DialogChoicePanel.Controls.Add(this.CancelUpgradeButton, 1, 0);
            this.DialogChoicePanel.Name = "DialogChoicePanel";

            this.ConfirmUpgradeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.ConfirmUpgradeButton, "ConfirmUpgradeButton");
            this.ConfirmUpgradeButton.Name = "ConfirmUpgradeButton";
            this.ConfirmUpgradeButton.UseVisualStyleBackColor = true;

            this.CancelUpgradeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelUpgradeButton, "CancelUpgradeButton");
            this.CancelUpgradeButton.Name = "CancelUpgradeButton";
            this.CancelUpgradeButton.UseVisualStyleBackColor = true;

            this.AudioEdgeInfoSmartLinkLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 130, 181);
            resources.ApplyResources(this.AudioEdgeInfoSmartLinkLabel, "AudioEdgeInfoSmartLinkLabel");
            this.AudioEdgeInfoSmartLinkLabel.LinkColor = System.Drawing.Color.FromArgb(0, 157, 220);
            this.AudioEdgeInfoSmartLinkLabel.MarkupText = null;
            this.AudioEdgeInfoSmartLinkLabel.Name = "AudioEdgeInfoSmartLinkLabel";
            this.AudioEdgeInfoSmartLinkLabel.TabStop = true;
            this.AudioEdgeInfoSmartLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AudioEdgeInfoLinkLabel_LinkClicked);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.CancelUpgradeButton;
            this.Controls.Add(this.MainLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeMessageBox";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.MainLayoutPanel.ResumeLayout(false);
            this.MainLayoutPanel.PerformLayout();
            this.UpgradePromptLayoutPanel.ResumeLayout(false);
            this.UpgradePromptLayoutPanel.PerformLayout();
            this.DialogChoicePanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TableLayoutPanel MainLayoutPanel;
        private Label FirmwareRequirementLabel;
        private TableLayoutPanel UpgradePromptLayoutPanel;
        private Label UpgradePromptLabel;
        private Button ConfirmUpgradeButton;
        private Button CancelUpgradeButton;
        private TableLayoutPanel DialogChoicePanel;
        private Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel AudioEdgeInfoSmartLinkLabel;
    }
}
