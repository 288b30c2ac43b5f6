namespace CameraAssistantExtension.PasswordManagement.Forms
{
	partial class PasswordManagerUserControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordManagerUserControl));
			this.headerText = new System.Windows.Forms.Label();
			this.headerImage = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
			this.accountDonutLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel9 = new System.Windows.Forms.TableLayoutPanel();
			this.accountDonutLegend = new System.Windows.Forms.TableLayoutPanel();
			this.legendUnavailableText = new System.Windows.Forms.Label();
			this.legendNoXProtectText = new System.Windows.Forms.Label();
			this.legendUnavailable = new System.Windows.Forms.Panel();
			this.legendNoXProtect = new System.Windows.Forms.Panel();
			this.legendHasXProtect = new System.Windows.Forms.Panel();
			this.legendHasXProtectText = new System.Windows.Forms.Label();
			this.accountDonut = new Telvonex.OptimizerCommon.UI.Controls.CircularProgressBar();
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.spinner1 = new Telvonex.OptimizerCommon.UI.Wpf.Controls.Spinner();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.infoTextMain = new Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel();
			this.progressPanel = new System.Windows.Forms.Panel();
			this.resultText = new System.Windows.Forms.Label();
			this.resultHeader = new System.Windows.Forms.Label();
			this.progressDonut = new Telvonex.OptimizerCommon.UI.Controls.CircularProgressBar();
			this.infoTextExpandedPanel = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.expandLink = new System.Windows.Forms.LinkLabel();
			this.expandImage = new System.Windows.Forms.PictureBox();
			this.infoTextExpanded = new Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel();
			this.marqueeBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.displayProgressLink = new System.Windows.Forms.LinkLabel();
			this.resetButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.headerImage)).BeginInit();
			this.tableLayoutPanel4.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel7.SuspendLayout();
			this.tableLayoutPanel9.SuspendLayout();
			this.accountDonutLegend.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.progressPanel.SuspendLayout();
			this.infoTextExpandedPanel.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.expandImage)).BeginInit();
			this.tableLayoutPanel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// headerText
			// 
			resources.ApplyResources(this.headerText, "headerText");
			this.headerText.AutoEllipsis = true;
			this.headerText.Name = "headerText";
			// 
			// headerImage
			// 
			resources.ApplyResources(this.headerImage, "headerImage");
			this.headerImage.Name = "headerImage";
			this.headerImage.TabStop = false;
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel5, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel2, 0, 1);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// tableLayoutPanel5
			// 
			resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
			this.tableLayoutPanel5.Controls.Add(this.headerText, 1, 0);
			this.tableLayoutPanel5.Controls.Add(this.headerImage, 0, 0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel7, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// tableLayoutPanel7
			// 
			resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
			this.tableLayoutPanel7.Controls.Add(this.accountDonutLabel, 0, 0);
			this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel9, 0, 1);
			this.tableLayoutPanel7.Controls.Add(this.elementHost1, 0, 2);
			this.tableLayoutPanel7.Name = "tableLayoutPanel7";
			// 
			// accountDonutLabel
			// 
			resources.ApplyResources(this.accountDonutLabel, "accountDonutLabel");
			this.accountDonutLabel.AutoEllipsis = true;
			this.accountDonutLabel.Name = "accountDonutLabel";
			// 
			// tableLayoutPanel9
			// 
			resources.ApplyResources(this.tableLayoutPanel9, "tableLayoutPanel9");
			this.tableLayoutPanel9.Controls.Add(this.accountDonutLegend, 0, 1);
			this.tableLayoutPanel9.Controls.Add(this.accountDonut, 0, 0);
			this.tableLayoutPanel9.Name = "tableLayoutPanel9";
			// 
			// accountDonutLegend
			// 
			resources.ApplyResources(this.accountDonutLegend, "accountDonutLegend");
			this.accountDonutLegend.Controls.Add(this.legendUnavailableText, 2, 2);
			this.accountDonutLegend.Controls.Add(this.legendNoXProtectText, 2, 1);
			this.accountDonutLegend.Controls.Add(this.legendUnavailable, 1, 2);
			this.accountDonutLegend.Controls.Add(this.legendNoXProtect, 1, 1);
			this.accountDonutLegend.Controls.Add(this.legendHasXProtect, 1, 0);
			this.accountDonutLegend.Controls.Add(this.legendHasXProtectText, 2, 0);
			this.accountDonutLegend.Name = "accountDonutLegend";
			// 
			// legendUnavailableText
			// 
			resources.ApplyResources(this.legendUnavailableText, "legendUnavailableText");
			this.legendUnavailableText.AutoEllipsis = true;
			this.legendUnavailableText.Name = "legendUnavailableText";
			// 
			// legendNoXProtectText
			// 
			resources.ApplyResources(this.legendNoXProtectText, "legendNoXProtectText");
			this.legendNoXProtectText.AutoEllipsis = true;
			this.legendNoXProtectText.Name = "legendNoXProtectText";
			// 
			// legendUnavailable
			// 
			resources.ApplyResources(this.legendUnavailable, "legendUnavailable");
			this.legendUnavailable.Name = "legendUnavailable";
			// 
			// legendNoXProtect
			// 
			resources.ApplyResources(this.legendNoXProtect, "legendNoXProtect");
			this.legendNoXProtect.Name = "legendNoXProtect";
			// 
			// legendHasXProtect
			// 
			resources.ApplyResources(this.legendHasXProtect, "legendHasXProtect");
			this.legendHasXProtect.Name = "legendHasXProtect";
			// 
			// legendHasXProtectText
			// 
			resources.ApplyResources(this.legendHasXProtectText, "legendHasXProtectText");
			this.legendHasXProtectText.AutoEllipsis = true;
			this.legendHasXProtectText.Name = "legendHasXProtectText";
			// 
			// accountDonut
			// 
			resources.ApplyResources(this.accountDonut, "accountDonut");
			this.accountDonut.Name = "accountDonut";
			this.accountDonut.Palette = new System.Drawing.Color[] {
				System.Drawing.Color.FromArgb(141, 198, 63),
				System.Drawing.Color.FromArgb(237, 26, 59),
				System.Drawing.Color.FromArgb(244, 244, 244)};
			this.accountDonut.Thickness = 90;
			// 
			// elementHost1
			// 
			resources.ApplyResources(this.elementHost1, "elementHost1");
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Child = this.spinner1;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.infoTextMain, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.progressPanel, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.infoTextExpandedPanel, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.marqueeBar, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel6, 0, 2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// infoTextMain
			// 
			this.infoTextMain.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 130, 181);
			this.infoTextMain.AutoEllipsis = true;
			resources.ApplyResources(this.infoTextMain, "infoTextMain");
			this.infoTextMain.LinkColor = System.Drawing.Color.FromArgb(0, 157, 220);
			this.infoTextMain.MarkupText = null;
			this.infoTextMain.Name = "infoTextMain";
			this.infoTextMain.TabStop = true;
			// 
			// progressPanel
			// 
			resources.ApplyResources(this.progressPanel, "progressPanel");
			this.progressPanel.Controls.Add(this.resultText);
			this.progressPanel.Controls.Add(this.resultHeader);
			this.progressPanel.Controls.Add(this.progressDonut);
			this.progressPanel.Name = "progressPanel";
			// 
			// resultText
			// 
			resources.ApplyResources(this.resultText, "resultText");
			this.resultText.Name = "resultText";
			// 
			// resultHeader
			// 
			resources.ApplyResources(this.resultHeader, "resultHeader");
			this.resultHeader.Name = "resultHeader";
			// 
			// progressDonut
			// 
			resources.ApplyResources(this.progressDonut, "progressDonut");
			this.progressDonut.Name = "progressDonut";
			this.progressDonut.Palette = new System.Drawing.Color[] {
				System.Drawing.Color.FromArgb(141, 198, 63),
				System.Drawing.Color.FromArgb(237, 26, 59),
				System.Drawing.Color.FromArgb(244, 244, 244)};
			this.progressDonut.Thickness = 10;
			// 
			// infoTextExpandedPanel
			// 
			resources.ApplyResources(this.infoTextExpandedPanel, "infoTextExpandedPanel");
			this.infoTextExpandedPanel.Controls.Add(this.tableLayoutPanel3, 0, 0);
			this.infoTextExpandedPanel.Controls.Add(this.infoTextExpanded, 0, 1);
			this.infoTextExpandedPanel.Name = "infoTextExpandedPanel";
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.expandLink, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.expandImage, 0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// expandLink
			// 
			resources.ApplyResources(this.expandLink, "expandLink");
			this.expandLink.ForeColor = System.Drawing.Color.FromArgb(255, 192, 192);
			this.expandLink.LinkColor = System.Drawing.Color.Black;
			this.expandLink.Name = "expandLink";
			this.expandLink.TabStop = true;
			// 
			// expandImage
			// 
			resources.ApplyResources(this.expandImage, "expandImage");
			this.expandImage.Name = "expandImage";
			this.expandImage.TabStop = false;
			this.expandImage.Click += new System.EventHandler(this.ExpandInfo);
			// 
			// infoTextExpanded
			// 
			this.infoTextExpanded.ActiveLinkColor = System.Drawing.Color.FromArgb(0, 130, 181);
			this.infoTextExpanded.AutoEllipsis = true;
			resources.ApplyResources(this.infoTextExpanded, "infoTextExpanded");
			this.infoTextExpanded.LinkColor = System.Drawing.Color.FromArgb(0, 157, 220);
			this.infoTextExpanded.MarkupText = null;
			this.infoTextExpanded.Name = "infoTextExpanded";
			// 
			// marqueeBar
			// 
			resources.ApplyResources(this.marqueeBar, "marqueeBar");
			this.marqueeBar.Name = "marqueeBar";
			// 
			// tableLayoutPanel6
			// 
			resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
			this.tableLayoutPanel6.Controls.Add(this.displayProgressLink, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.resetButton, 0, 0);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			// 
			// displayProgressLink
			// 
			resources.ApplyResources(this.displayProgressLink, "displayProgressLink");
			this.displayProgressLink.AutoEllipsis = true;
			this.displayProgressLink.ForeColor = System.Drawing.Color.FromArgb(255, 192, 192);
			this.displayProgressLink.LinkColor = System.Drawing.Color.Black;
			this.displayProgressLink.Name = "displayProgressLink";
			this.displayProgressLink.TabStop = true;
			// 
			// resetButton
			// 
			resources.ApplyResources(this.resetButton, "resetButton");
			this.resetButton.FlatAppearance.BorderSize = 0;
			this.resetButton.Name = "resetButton";
			this.resetButton.UseVisualStyleBackColor = true;
			// 
			// PasswordManagerUserControl
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Controls.Add(this.tableLayoutPanel4);
			this.Name = "PasswordManagerUserControl";
			((System.ComponentModel.ISupportInitialize)(this.headerImage)).EndInit();
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.tableLayoutPanel5.ResumeLayout(false);
			this.tableLayoutPanel5.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel7.ResumeLayout(false);
			this.tableLayoutPanel7.PerformLayout();
			this.tableLayoutPanel9.ResumeLayout(false);
			this.tableLayoutPanel9.PerformLayout();
			this.accountDonutLegend.ResumeLayout(false);
			this.accountDonutLegend.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.progressPanel.ResumeLayout(false);
			this.progressPanel.PerformLayout();
			this.infoTextExpandedPanel.ResumeLayout(false);
			this.infoTextExpandedPanel.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.expandImage)).EndInit();
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label headerText;
		private System.Windows.Forms.PictureBox headerImage;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private System.Windows.Forms.Label accountDonutLabel;
		private Telvonex.OptimizerCommon.UI.Controls.CircularProgressBar accountDonut;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel infoTextMain;
		private Telvonex.OptimizerCommon.UI.Controls.SmartLinkLabel infoTextExpanded;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.LinkLabel expandLink;
		private System.Windows.Forms.PictureBox expandImage;
		private System.Windows.Forms.Panel progressPanel;
		private System.Windows.Forms.Label resultText;
		private System.Windows.Forms.Label resultHeader;
		private Telvonex.OptimizerCommon.UI.Controls.CircularProgressBar progressDonut;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
		private Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
		private System.Windows.Forms.TableLayoutPanel accountDonutLegend;
		private System.Windows.Forms.Panel legendHasXProtect;
		private System.Windows.Forms.Label legendHasXProtectText;
		private System.Windows.Forms.Label legendUnavailableText;
		private System.Windows.Forms.Label legendNoXProtectText;
		private System.Windows.Forms.Panel legendUnavailable;
		private System.Windows.Forms.Panel legendNoXProtect;
		private System.Windows.Forms.LinkLabel displayProgressLink;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel9;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private Telvonex.OptimizerCommon.UI.Wpf.Controls.Spinner spinner1;
		private System.Windows.Forms.TableLayoutPanel infoTextExpandedPanel;
		private System.Windows.Forms.Button resetButton;
	}
}
