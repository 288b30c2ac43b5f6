using System.ComponentModel;
using System.Windows.Forms;

namespace CameraAssistantExtension.SiteController
{
    partial class SiteControllerUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Panel panelTop;
        private PictureBox upgradeSettingsPictureBox;
        private LinkLabel upgradeSettingsLinkLabel;
        private Button buttonClearFilter;
        private TextBox textBoxFilter;
        private Button buttonRefresh;
        private Panel panel1;
        private Label labelAuthorized;
        private Button buttonShowDebug;
        private Label label1;
        private Button buttonSetupOrganization;
        private Panel panelInfo;
        private Button buttonCreateSite;
        private Panel panelGreyBorderDivider;
        private Button buttonProvisionOrganization;
        private Button buttonGetOrganization;
        private Button button1;
        private Button button2;
        private Button buttonGetCertificateDataFromPEM;
        private Button buttonRequestCSRFromSiteController;
        private Button button5;
        private Button buttonProvisionWithCSR;
        private TextBox textBoxSiteControllerPort;
        private TextBox textBoxSiteControllerIP;
        private Label label2;
        private Button buttonAuth;
        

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelTop = new System.Windows.Forms.Panel();
            this.textBoxSiteControllerPort = new System.Windows.Forms.TextBox();
            this.textBoxSiteControllerIP = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonShowDebug = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.labelAuthorized = new System.Windows.Forms.Label();
            this.upgradeSettingsPictureBox = new System.Windows.Forms.PictureBox();
            this.upgradeSettingsLinkLabel = new System.Windows.Forms.LinkLabel();
            this.buttonClearFilter = new System.Windows.Forms.Button();
            this.textBoxFilter = new System.Windows.Forms.TextBox();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonSetupOrganization = new System.Windows.Forms.Button();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.button2 = new System.Windows.Forms.Button();
            this.buttonGetCertificateDataFromPEM = new System.Windows.Forms.Button();
            this.buttonRequestCSRFromSiteController = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.buttonProvisionWithCSR = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonGetOrganization = new System.Windows.Forms.Button();
            this.buttonProvisionOrganization = new System.Windows.Forms.Button();
            this.buttonCreateSite = new System.Windows.Forms.Button();
            this.panelGreyBorderDivider = new System.Windows.Forms.Panel();
            this.buttonAuth = new System.Windows.Forms.Button();
            this.panelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeSettingsPictureBox)).BeginInit();
            this.panelInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelTop.BackColor = System.Drawing.Color.White;
            this.panelTop.Controls.Add(this.buttonAuth);
            this.panelTop.Controls.Add(this.textBoxSiteControllerPort);
            this.panelTop.Controls.Add(this.textBoxSiteControllerIP);
            this.panelTop.Controls.Add(this.label2);
            this.panelTop.Controls.Add(this.buttonShowDebug);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Controls.Add(this.labelAuthorized);
            this.panelTop.Controls.Add(this.upgradeSettingsPictureBox);
            this.panelTop.Controls.Add(this.upgradeSettingsLinkLabel);
            this.panelTop.Controls.Add(this.buttonClearFilter);
            this.panelTop.Controls.Add(this.textBoxFilter);
            this.panelTop.Controls.Add(this.buttonRefresh);
            this.panelTop.Controls.Add(this.panel1);
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1175, 50);
            this.panelTop.TabIndex = 29;
            // 
            // textBoxSiteControllerPort
            // 
            this.textBoxSiteControllerPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSiteControllerPort.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.textBoxSiteControllerPort.Location = new System.Drawing.Point(536, 15);
            this.textBoxSiteControllerPort.Name = "textBoxSiteControllerPort";
            this.textBoxSiteControllerPort.Size = new System.Drawing.Size(72, 20);
            this.textBoxSiteControllerPort.TabIndex = 39;
            // 
            // textBoxSiteControllerIP
            // 
            this.textBoxSiteControllerIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSiteControllerIP.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.textBoxSiteControllerIP.Location = new System.Drawing.Point(391, 14);
            this.textBoxSiteControllerIP.Name = "textBoxSiteControllerIP";
            this.textBoxSiteControllerIP.Size = new System.Drawing.Size(139, 20);
            this.textBoxSiteControllerIP.TabIndex = 38;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(527, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(13, 20);
            this.label2.TabIndex = 40;
            this.label2.Text = ":";
            // 
            // buttonShowDebug
            // 
            this.buttonShowDebug.Location = new System.Drawing.Point(705, 15);
            this.buttonShowDebug.Name = "buttonShowDebug";
            this.buttonShowDebug.Size = new System.Drawing.Size(75, 23);
            this.buttonShowDebug.TabIndex = 30;
            this.buttonShowDebug.Text = "Debug";
            this.buttonShowDebug.UseVisualStyleBackColor = true;
            this.buttonShowDebug.Click += new System.EventHandler(this.ButtonShowDebug_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(30, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 37;
            this.label1.Text = "Status:";
            // 
            // labelAuthorized
            // 
            this.labelAuthorized.AutoSize = true;
            this.labelAuthorized.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAuthorized.ForeColor = System.Drawing.Color.Red;
            this.labelAuthorized.Location = new System.Drawing.Point(30, 22);
            this.labelAuthorized.Name = "labelAuthorized";
            this.labelAuthorized.Size = new System.Drawing.Size(91, 17);
            this.labelAuthorized.TabIndex = 36;
            this.labelAuthorized.Text = "Unauthorized";
            // 
            // upgradeSettingsPictureBox
            // 
            this.upgradeSettingsPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.upgradeSettingsPictureBox.Image = global::CameraAssistantExtension.Properties.Resources.Settings_16x16;
            this.upgradeSettingsPictureBox.Location = new System.Drawing.Point(1003, 20);
            this.upgradeSettingsPictureBox.Name = "upgradeSettingsPictureBox";
            this.upgradeSettingsPictureBox.Size = new System.Drawing.Size(16, 16);
            this.upgradeSettingsPictureBox.TabIndex = 35;
            this.upgradeSettingsPictureBox.TabStop = false;
            // 
            // upgradeSettingsLinkLabel
            // 
            this.upgradeSettingsLinkLabel.ActiveLinkColor = System.Drawing.Color.LightGray;
            this.upgradeSettingsLinkLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.upgradeSettingsLinkLabel.AutoSize = true;
            this.upgradeSettingsLinkLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.upgradeSettingsLinkLabel.Location = new System.Drawing.Point(1025, 20);
            this.upgradeSettingsLinkLabel.Name = "upgradeSettingsLinkLabel";
            this.upgradeSettingsLinkLabel.Size = new System.Drawing.Size(49, 13);
            this.upgradeSettingsLinkLabel.TabIndex = 34;
            this.upgradeSettingsLinkLabel.TabStop = true;
            this.upgradeSettingsLinkLabel.Text = "Settings";
            // 
            // buttonClearFilter
            // 
            this.buttonClearFilter.BackColor = System.Drawing.Color.White;
            this.buttonClearFilter.FlatAppearance.BorderSize = 0;
            this.buttonClearFilter.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonClearFilter.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonClearFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonClearFilter.ForeColor = System.Drawing.Color.Transparent;
            this.buttonClearFilter.Image = global::CameraAssistantExtension.Properties.Resources.buttonClearFilter;
            this.buttonClearFilter.Location = new System.Drawing.Point(964, 18);
            this.buttonClearFilter.Name = "buttonClearFilter";
            this.buttonClearFilter.Size = new System.Drawing.Size(19, 18);
            this.buttonClearFilter.TabIndex = 31;
            this.buttonClearFilter.UseVisualStyleBackColor = false;
            // 
            // textBoxFilter
            // 
            this.textBoxFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxFilter.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.textBoxFilter.Location = new System.Drawing.Point(854, 17);
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Size = new System.Drawing.Size(130, 20);
            this.textBoxFilter.TabIndex = 30;
            this.textBoxFilter.Text = "Filter...";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.BackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.Enabled = false;
            this.buttonRefresh.FlatAppearance.BorderSize = 0;
            this.buttonRefresh.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRefresh.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.buttonRefresh.Image = global::CameraAssistantExtension.Properties.Resources.Refresh_24x24;
            this.buttonRefresh.Location = new System.Drawing.Point(821, 14);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(25, 25);
            this.buttonRefresh.TabIndex = 0;
            this.buttonRefresh.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel1.Location = new System.Drawing.Point(0, 47);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1196, 3);
            this.panel1.TabIndex = 2;
            // 
            // buttonSetupOrganization
            // 
            this.buttonSetupOrganization.Location = new System.Drawing.Point(80, 18);
            this.buttonSetupOrganization.Name = "buttonSetupOrganization";
            this.buttonSetupOrganization.Size = new System.Drawing.Size(217, 23);
            this.buttonSetupOrganization.TabIndex = 38;
            this.buttonSetupOrganization.Tag = "OrganizationSetup";
            this.buttonSetupOrganization.Text = "Setup Organization";
            this.buttonSetupOrganization.UseVisualStyleBackColor = true;
            this.buttonSetupOrganization.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // panelInfo
            // 
            this.panelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelInfo.BackColor = System.Drawing.Color.White;
            this.panelInfo.Controls.Add(this.button2);
            this.panelInfo.Controls.Add(this.buttonGetCertificateDataFromPEM);
            this.panelInfo.Controls.Add(this.buttonRequestCSRFromSiteController);
            this.panelInfo.Controls.Add(this.button5);
            this.panelInfo.Controls.Add(this.buttonProvisionWithCSR);
            this.panelInfo.Controls.Add(this.button1);
            this.panelInfo.Controls.Add(this.buttonGetOrganization);
            this.panelInfo.Controls.Add(this.buttonProvisionOrganization);
            this.panelInfo.Controls.Add(this.buttonCreateSite);
            this.panelInfo.Controls.Add(this.panelGreyBorderDivider);
            this.panelInfo.Controls.Add(this.buttonSetupOrganization);
            this.panelInfo.Location = new System.Drawing.Point(814, 50);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(361, 524);
            this.panelInfo.TabIndex = 39;
            // 
            // button2
            // 
            this.button2.Enabled = false;
            this.button2.Location = new System.Drawing.Point(80, 324);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(217, 23);
            this.button2.TabIndex = 47;
            this.button2.Tag = "GenerateKeyPair";
            this.button2.Text = "-";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonGetCertificateDataFromPEM
            // 
            this.buttonGetCertificateDataFromPEM.Location = new System.Drawing.Point(80, 266);
            this.buttonGetCertificateDataFromPEM.Name = "buttonGetCertificateDataFromPEM";
            this.buttonGetCertificateDataFromPEM.Size = new System.Drawing.Size(217, 23);
            this.buttonGetCertificateDataFromPEM.TabIndex = 46;
            this.buttonGetCertificateDataFromPEM.Tag = "GetCertificateDataFromPEM";
            this.buttonGetCertificateDataFromPEM.Text = "Get Certificate Data From PEM";
            this.buttonGetCertificateDataFromPEM.UseVisualStyleBackColor = true;
            this.buttonGetCertificateDataFromPEM.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonRequestCSRFromSiteController
            // 
            this.buttonRequestCSRFromSiteController.Location = new System.Drawing.Point(80, 208);
            this.buttonRequestCSRFromSiteController.Name = "buttonRequestCSRFromSiteController";
            this.buttonRequestCSRFromSiteController.Size = new System.Drawing.Size(217, 23);
            this.buttonRequestCSRFromSiteController.TabIndex = 45;
            this.buttonRequestCSRFromSiteController.Tag = "RequestCSRFromSiteController";
            this.buttonRequestCSRFromSiteController.Text = "Request CSR From Site Controller";
            this.buttonRequestCSRFromSiteController.UseVisualStyleBackColor = true;
            this.buttonRequestCSRFromSiteController.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // button5
            // 
            this.button5.Enabled = false;
            this.button5.Location = new System.Drawing.Point(80, 295);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(217, 23);
            this.button5.TabIndex = 44;
            this.button5.Tag = "CreateSite";
            this.button5.Text = "-";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonProvisionWithCSR
            // 
            this.buttonProvisionWithCSR.Location = new System.Drawing.Point(80, 237);
            this.buttonProvisionWithCSR.Name = "buttonProvisionWithCSR";
            this.buttonProvisionWithCSR.Size = new System.Drawing.Size(217, 23);
            this.buttonProvisionWithCSR.TabIndex = 43;
            this.buttonProvisionWithCSR.Tag = "ProvisionWithCSR";
            this.buttonProvisionWithCSR.Text = "Provision With CSR";
            this.buttonProvisionWithCSR.UseVisualStyleBackColor = true;
            this.buttonProvisionWithCSR.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(80, 134);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(217, 23);
            this.button1.TabIndex = 42;
            this.button1.Tag = "GenerateKeyPair";
            this.button1.Text = "Generate Key Pair";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonGetOrganization
            // 
            this.buttonGetOrganization.Location = new System.Drawing.Point(80, 76);
            this.buttonGetOrganization.Name = "buttonGetOrganization";
            this.buttonGetOrganization.Size = new System.Drawing.Size(217, 23);
            this.buttonGetOrganization.TabIndex = 41;
            this.buttonGetOrganization.Tag = "GetOrganization";
            this.buttonGetOrganization.Text = "Get Organization";
            this.buttonGetOrganization.UseVisualStyleBackColor = true;
            this.buttonGetOrganization.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonProvisionOrganization
            // 
            this.buttonProvisionOrganization.Location = new System.Drawing.Point(80, 47);
            this.buttonProvisionOrganization.Name = "buttonProvisionOrganization";
            this.buttonProvisionOrganization.Size = new System.Drawing.Size(217, 23);
            this.buttonProvisionOrganization.TabIndex = 40;
            this.buttonProvisionOrganization.Tag = "ProvisionOrganization";
            this.buttonProvisionOrganization.Text = "Provision Organization";
            this.buttonProvisionOrganization.UseVisualStyleBackColor = true;
            this.buttonProvisionOrganization.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // buttonCreateSite
            // 
            this.buttonCreateSite.Location = new System.Drawing.Point(80, 105);
            this.buttonCreateSite.Name = "buttonCreateSite";
            this.buttonCreateSite.Size = new System.Drawing.Size(217, 23);
            this.buttonCreateSite.TabIndex = 39;
            this.buttonCreateSite.Tag = "CreateSite";
            this.buttonCreateSite.Text = "Create Site";
            this.buttonCreateSite.UseVisualStyleBackColor = true;
            this.buttonCreateSite.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // panelGreyBorderDivider
            // 
            this.panelGreyBorderDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.panelGreyBorderDivider.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panelGreyBorderDivider.Location = new System.Drawing.Point(2, 3);
            this.panelGreyBorderDivider.Name = "panelGreyBorderDivider";
            this.panelGreyBorderDivider.Size = new System.Drawing.Size(3, 529);
            this.panelGreyBorderDivider.TabIndex = 2;
            // 
            // buttonAuth
            // 
            this.buttonAuth.Location = new System.Drawing.Point(137, 17);
            this.buttonAuth.Name = "buttonAuth";
            this.buttonAuth.Size = new System.Drawing.Size(75, 23);
            this.buttonAuth.TabIndex = 41;
            this.buttonAuth.Tag = "Authorize";
            this.buttonAuth.Text = "Authorize";
            this.buttonAuth.UseVisualStyleBackColor = true;
            this.buttonAuth.Click += new System.EventHandler(this.ButtonPressed);
            // 
            // SiteControllerUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.panelTop);
            this.Name = "SiteControllerUserControl";
            this.Size = new System.Drawing.Size(1175, 574);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upgradeSettingsPictureBox)).EndInit();
            this.panelInfo.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
