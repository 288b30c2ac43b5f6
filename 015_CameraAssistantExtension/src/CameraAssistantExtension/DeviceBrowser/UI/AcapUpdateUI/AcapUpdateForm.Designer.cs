namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
    internal partial class AcapUpdateForm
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
            if (disposing)
            {
                components?.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcapUpdateForm));
            mainPanel = new System.Windows.Forms.TableLayoutPanel();
            panel1 = new System.Windows.Forms.Panel();
            headerPanel = new System.Windows.Forms.TableLayoutPanel();
            header4 = new System.Windows.Forms.Label();
            header3 = new System.Windows.Forms.Label();
            header2 = new System.Windows.Forms.Label();
            header1 = new System.Windows.Forms.Label();
            header5 = new System.Windows.Forms.Label();
            header6 = new System.Windows.Forms.Label();
            panel3 = new System.Windows.Forms.Panel();
            noUpdatesLabel = new System.Windows.Forms.Label();
            acapItemPanel = new System.Windows.Forms.FlowLayoutPanel();
            footer = new System.Windows.Forms.Panel();
            panel2 = new System.Windows.Forms.Panel();
            infoLink = new System.Windows.Forms.LinkLabel();
            infoIcon = new System.Windows.Forms.PictureBox();
            warningLabel = new System.Windows.Forms.Label();
            mainPanel.SuspendLayout();
            panel1.SuspendLayout();
            headerPanel.SuspendLayout();
            panel3.SuspendLayout();
            footer.SuspendLayout();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)infoIcon).BeginInit();
            SuspendLayout();
            // 
            // mainPanel
            // 
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Controls.Add(panel1, 0, 0);
            mainPanel.Controls.Add(panel3, 0, 1);
            mainPanel.Controls.Add(footer, 0, 3);
            mainPanel.Controls.Add(warningLabel, 0, 2);
            mainPanel.Name = "mainPanel";
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.White;
            panel1.Controls.Add(headerPanel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // headerPanel
            // 
            headerPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(headerPanel, "headerPanel");
            headerPanel.Controls.Add(header4, 3, 0);
            headerPanel.Controls.Add(header3, 2, 0);
            headerPanel.Controls.Add(header2, 1, 0);
            headerPanel.Controls.Add(header1, 0, 0);
            headerPanel.Controls.Add(header5, 4, 0);
            headerPanel.Controls.Add(header6, 6, 0);
            headerPanel.Name = "headerPanel";
            // 
            // header4
            // 
            resources.ApplyResources(header4, "header4");
            header4.Name = "header4";
            // 
            // header3
            // 
            resources.ApplyResources(header3, "header3");
            header3.Name = "header3";
            // 
            // header2
            // 
            resources.ApplyResources(header2, "header2");
            header2.Name = "header2";
            // 
            // header1
            // 
            resources.ApplyResources(header1, "header1");
            header1.Name = "header1";
            // 
            // header5
            // 
            resources.ApplyResources(header5, "header5");
            header5.Name = "header5";
            // 
            // header6
            // 
            resources.ApplyResources(header6, "header6");
            header6.Name = "header6";
            // 
            // panel3
            // 
            panel3.Controls.Add(noUpdatesLabel);
            panel3.Controls.Add(acapItemPanel);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // noUpdatesLabel
            // 
            noUpdatesLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(noUpdatesLabel, "noUpdatesLabel");
            noUpdatesLabel.Name = "noUpdatesLabel";
            // 
            // acapItemPanel
            // 
            resources.ApplyResources(acapItemPanel, "acapItemPanel");
            acapItemPanel.Name = "acapItemPanel";
            // 
            // footer
            // 
            footer.Controls.Add(panel2);
            resources.ApplyResources(footer, "footer");
            footer.Name = "footer";
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.Color.White;
            panel2.Controls.Add(infoLink);
            panel2.Controls.Add(infoIcon);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // infoLink
            // 
            resources.ApplyResources(infoLink, "infoLink");
            infoLink.Name = "infoLink";
            infoLink.TabStop = true;
            // 
            // infoIcon
            // 
            resources.ApplyResources(infoIcon, "infoIcon");
            infoIcon.Name = "infoIcon";
            infoIcon.TabStop = false;
            // 
            // warningLabel
            // 
            resources.ApplyResources(warningLabel, "warningLabel");
            warningLabel.Name = "warningLabel";
            // 
            // AcapUpdateForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            Controls.Add(mainPanel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AcapUpdateForm";
            ShowInTaskbar = false;
            FormClosing += OnFormClosing;
            mainPanel.ResumeLayout(false);
            panel1.ResumeLayout(false);
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            panel3.ResumeLayout(false);
            footer.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)infoIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        private System.Windows.Forms.TableLayoutPanel mainPanel;
        private System.Windows.Forms.TableLayoutPanel headerPanel;
        private System.Windows.Forms.Label header4;
        private System.Windows.Forms.Label header3;
        private System.Windows.Forms.Label header2;
        private System.Windows.Forms.Label header1;
        private System.Windows.Forms.FlowLayoutPanel acapItemPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label header5;
        private System.Windows.Forms.Label noUpdatesLabel;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel footer;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.LinkLabel infoLink;
        private System.Windows.Forms.PictureBox infoIcon;
        private System.Windows.Forms.Label warningLabel;
        private System.Windows.Forms.Label header6;
    }
}
