namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class OrganizationControl
    {
        private Label label2;
        private Label label3;
        private ComboBox organizationComboBox;
        private Button continueButton;
        private LinkLabel createOrgLinkLabel;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OrganizationControl));
            this.label2 = new Label();
            this.label3 = new Label();
            this.organizationComboBox = new ComboBox();
            this.continueButton = new Button();
            this.createOrgLinkLabel = new LinkLabel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();

            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";

            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";

            // organizationComboBox
            resources.ApplyResources(this.organizationComboBox, "organizationComboBox");
            this.organizationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.organizationComboBox.FormattingEnabled = true;
            this.organizationComboBox.Name = "organizationComboBox";

            // continueButton
            resources.ApplyResources(this.continueButton, "continueButton");
            this.continueButton.BackColor = SystemColors.ActiveCaption;
            this.continueButton.FlatAppearance.BorderColor = SystemColors.ActiveBorder;
            this.continueButton.Name = "continueButton";
            this.continueButton.UseVisualStyleBackColor = false;
            this.continueButton.Click += new EventHandler(this.ContinueButton_Click);

            // createOrgLinkLabel
            resources.ApplyResources(this.createOrgLinkLabel, "createOrgLinkLabel");
            this.createOrgLinkLabel.Name = "createOrgLinkLabel";
            this.createOrgLinkLabel.TabStop = true;
            this.createOrgLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.LinkLabel1_LinkClicked);

            // tableLayoutPanel1
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.createOrgLinkLabel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.continueButton, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.organizationComboBox, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";

            // OrganizationControl
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OrganizationControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
