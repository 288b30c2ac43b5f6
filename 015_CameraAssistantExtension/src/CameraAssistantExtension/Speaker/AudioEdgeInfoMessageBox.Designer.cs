using System.Windows.Forms;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker
{
    partial class AudioEdgeInfoMessageBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioEdgeInfoMessageBox));
            this.MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.AudioEdgeInfoSmartLinkLabel = new Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel();
            this.MainLayoutPanel.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Controls.Add(this.AudioEdgeInfoSmartLinkLabel, 0, 0);
            this.MainLayoutPanel.Name = "MainLayoutPanel";

            this.AudioEdgeInfoSmartLinkLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 130, 181);
            resources.ApplyResources(this.AudioEdgeInfoSmartLinkLabel, "AudioEdgeInfoSmartLinkLabel");
            this.AudioEdgeInfoSmartLinkLabel.LinkColor = System.Drawing.Color.FromArgb(0, 157, 220);
            this.AudioEdgeInfoSmartLinkLabel.MarkupText = "[placeholder]";
            this.AudioEdgeInfoSmartLinkLabel.Name = "AudioEdgeInfoSmartLinkLabel";
            this.AudioEdgeInfoSmartLinkLabel.TabStop = true;
            this.AudioEdgeInfoSmartLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AudioEdgeInfoLinkLabel_LinkClicked);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.MainLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AudioEdgeInfoMessageBox";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.MainLayoutPanel.ResumeLayout(false);
            this.MainLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TableLayoutPanel MainLayoutPanel;
        private Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel AudioEdgeInfoSmartLinkLabel;
    }
}
