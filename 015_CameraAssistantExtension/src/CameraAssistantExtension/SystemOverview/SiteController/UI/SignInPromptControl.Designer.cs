namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Telvonex.OptimizerCommon.UI.Controls;

    using CameraAssistantExtension.Properties;

    public partial class SignInPromptControl
    {
        private FlowLayoutPanel flowLayoutPanel1;
        private PictureBox pictureBox1;
        private SmartLinkLabel signInSmartLinkLabel;
        private SmartLinkLabel admxInfoSmartLinkLabel;
        private TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SignInPromptControl));
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.signInSmartLinkLabel = new SmartLinkLabel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.pictureBox1 = new PictureBox();
            this.admxInfoSmartLinkLabel = new SmartLinkLabel();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();

            // flowLayoutPanel1
            this.flowLayoutPanel1.Controls.Add(this.signInSmartLinkLabel);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";

            // signInSmartLinkLabel
            this.signInSmartLinkLabel.ActiveLinkColor = Color.FromArgb(0, 130, 181);
            resources.ApplyResources(this.signInSmartLinkLabel, "signInSmartLinkLabel");
            this.signInSmartLinkLabel.ForeColor = SystemColors.ControlDarkDark;
            this.signInSmartLinkLabel.LinkColor = Color.FromArgb(0, 157, 220);
            this.signInSmartLinkLabel.MarkupText = "[Sign in] to see and manage recording servers connected to a cloud device management system.";
            this.signInSmartLinkLabel.Name = "signInSmartLinkLabel";
            this.signInSmartLinkLabel.TabStop = true;
            this.signInSmartLinkLabel.UseCompatibleTextRendering = true;
            this.signInSmartLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.SignInSmartLinkLabel_LinkClicked);

            // tableLayoutPanel1
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.admxInfoSmartLinkLabel, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";

            // pictureBox1
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Resources.AdmxLogo;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;

            // admxInfoSmartLinkLabel
            this.admxInfoSmartLinkLabel.ActiveLinkColor = Color.FromArgb(0, 130, 181);
            resources.ApplyResources(this.admxInfoSmartLinkLabel, "admxInfoSmartLinkLabel");
            this.admxInfoSmartLinkLabel.ForeColor = SystemColors.ControlDarkDark;
            this.admxInfoSmartLinkLabel.LinkColor = Color.FromArgb(0, 157, 220);
            this.admxInfoSmartLinkLabel.MarkupText = resources.GetString("admxInfoSmartLinkLabel.MarkupText");
            this.admxInfoSmartLinkLabel.Name = "admxInfoSmartLinkLabel";
            this.admxInfoSmartLinkLabel.TabStop = true;
            this.admxInfoSmartLinkLabel.UseCompatibleTextRendering = true;
            this.admxInfoSmartLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.AdmxInfoSmartLinkLabel_LinkClicked);

            // SignInPromptControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "SignInPromptControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
