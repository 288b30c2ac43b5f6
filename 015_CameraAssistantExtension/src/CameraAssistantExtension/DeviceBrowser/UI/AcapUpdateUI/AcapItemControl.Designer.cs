namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
    internal partial class AcapItemControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcapItemControl));
            nameLabel = new System.Windows.Forms.Label();
            installedLabel = new System.Windows.Forms.Label();
            latestLabel = new System.Windows.Forms.Label();
            binaryLabel = new System.Windows.Forms.LinkLabel();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            panel1 = new System.Windows.Forms.Panel();
            marqueeBar1 = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            pathLabel = new System.Windows.Forms.LinkLabel();
            relnotesLabel = new System.Windows.Forms.LinkLabel();
            notificationLabel = new System.Windows.Forms.LinkLabel();
            statusIcon = new System.Windows.Forms.PictureBox();
            panel2 = new System.Windows.Forms.Panel();
            panel3 = new System.Windows.Forms.Panel();
            bellIcon = new System.Windows.Forms.PictureBox();
            toolTip = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel2.SuspendLayout();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)statusIcon).BeginInit();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)bellIcon).BeginInit();
            SuspendLayout();
            // 
            // nameLabel
            // 
            nameLabel.AutoEllipsis = true;
            nameLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // installedLabel
            // 
            installedLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(installedLabel, "installedLabel");
            installedLabel.Name = "installedLabel";
            // 
            // latestLabel
            // 
            latestLabel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(latestLabel, "latestLabel");
            latestLabel.Name = "latestLabel";
            // 
            // binaryLabel
            // 
            binaryLabel.BackColor = System.Drawing.Color.White;
            binaryLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(binaryLabel, "binaryLabel");
            binaryLabel.Name = "binaryLabel";
            binaryLabel.TabStop = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.BackColor = System.Drawing.Color.White;
            tableLayoutPanel2.Controls.Add(nameLabel, 1, 0);
            tableLayoutPanel2.Controls.Add(installedLabel, 2, 0);
            tableLayoutPanel2.Controls.Add(latestLabel, 3, 0);
            tableLayoutPanel2.Controls.Add(panel1, 4, 0);
            tableLayoutPanel2.Controls.Add(relnotesLabel, 5, 0);
            tableLayoutPanel2.Controls.Add(notificationLabel, 6, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // panel1
            // 
            panel1.Controls.Add(marqueeBar1);
            panel1.Controls.Add(pathLabel);
            panel1.Controls.Add(binaryLabel);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // marqueeBar1
            // 
            resources.ApplyResources(marqueeBar1, "marqueeBar1");
            marqueeBar1.Name = "marqueeBar1";
            // 
            // pathLabel
            // 
            resources.ApplyResources(pathLabel, "pathLabel");
            pathLabel.Name = "pathLabel";
            pathLabel.TabStop = true;
            // 
            // relnotesLabel
            // 
            resources.ApplyResources(relnotesLabel, "relnotesLabel");
            relnotesLabel.BackColor = System.Drawing.Color.White;
            relnotesLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            relnotesLabel.Name = "relnotesLabel";
            relnotesLabel.TabStop = true;
            // 
            // notificationLabel
            // 
            resources.ApplyResources(notificationLabel, "notificationLabel");
            notificationLabel.BackColor = System.Drawing.Color.White;
            notificationLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            notificationLabel.Name = "notificationLabel";
            notificationLabel.TabStop = true;
            // 
            // statusIcon
            // 
            resources.ApplyResources(statusIcon, "statusIcon");
            statusIcon.Name = "statusIcon";
            statusIcon.TabStop = false;
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.SystemColors.ControlLight;
            panel2.Controls.Add(tableLayoutPanel2);
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // panel3
            // 
            panel3.Controls.Add(statusIcon);
            panel3.Controls.Add(bellIcon);
            resources.ApplyResources(panel3, "panel3");
            panel3.Name = "panel3";
            // 
            // bellIcon
            // 
            resources.ApplyResources(bellIcon, "bellIcon");
            bellIcon.Name = "bellIcon";
            bellIcon.TabStop = false;
            // 
            // AcapItemControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            Controls.Add(panel3);
            Controls.Add(panel2);
            Name = "AcapItemControl";
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)statusIcon).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)bellIcon).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label installedLabel;
        private System.Windows.Forms.Label latestLabel;
        private System.Windows.Forms.LinkLabel binaryLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel pathLabel;
        private System.Windows.Forms.LinkLabel relnotesLabel;
        private Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar1;
        private System.Windows.Forms.PictureBox statusIcon;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.LinkLabel notificationLabel;
        private System.Windows.Forms.PictureBox bellIcon;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
