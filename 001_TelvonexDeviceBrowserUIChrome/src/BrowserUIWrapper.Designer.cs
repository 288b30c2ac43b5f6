namespace Telvonex.DeviceBrowser.UI.Chrome
{
    partial class BrowserUIWrapper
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.progressPictureBox = new System.Windows.Forms.PictureBox();
            this.errorLabel = new System.Windows.Forms.Label();
            this.errorPanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.titleLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).BeginInit();
            this.errorPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // progressPictureBox
            // 
            this.progressPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.progressPictureBox.Image = global::Telvonex.DeviceBrowser.Properties.Resources.Loader;
            this.progressPictureBox.Location = new System.Drawing.Point(378, 211);
            this.progressPictureBox.Name = "progressPictureBox";
            this.progressPictureBox.Size = new System.Drawing.Size(32, 32);
            this.progressPictureBox.TabIndex = 0;
            this.progressPictureBox.TabStop = false;
            this.progressPictureBox.Click += new System.EventHandler(this.ProgressPictureBox_Click);
            // 
            // errorLabel
            // 
            this.errorLabel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.errorLabel.Location = new System.Drawing.Point(0, 51);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.Padding = new System.Windows.Forms.Padding(8);
            this.errorLabel.Size = new System.Drawing.Size(518, 107);
            this.errorLabel.TabIndex = 1;
            this.errorLabel.Text = "Error information sdf sdf sdf sdf sdf sdf sdf sdf sdf  sdf sdf sdf sdf sdf sdf s" +
    "df sdf  sdf sdf ";
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // errorPanel
            // 
            this.errorPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.errorPanel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.errorPanel.Controls.Add(this.panel1);
            this.errorPanel.Controls.Add(this.errorLabel);
            this.errorPanel.Location = new System.Drawing.Point(135, 18);
            this.errorPanel.Name = "errorPanel";
            this.errorPanel.Size = new System.Drawing.Size(518, 177);
            this.errorPanel.TabIndex = 2;
            this.errorPanel.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.iconPictureBox);
            this.panel1.Controls.Add(this.titleLabel);
            this.panel1.Location = new System.Drawing.Point(126, 21);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(266, 45);
            this.panel1.TabIndex = 4;
            // 
            // iconPictureBox
            // 
            this.iconPictureBox.Image = global::Telvonex.DeviceBrowser.Properties.Resources.Info_32x32;
            this.iconPictureBox.Location = new System.Drawing.Point(13, 6);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new System.Drawing.Size(32, 32);
            this.iconPictureBox.TabIndex = 2;
            this.iconPictureBox.TabStop = false;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(51, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(205, 25);
            this.titleLabel.TabIndex = 3;
            this.titleLabel.Text = "Error loading content";
            // 
            // BrowserUIWrapper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.progressPictureBox);
            this.Controls.Add(this.errorPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BrowserUIWrapper";
            this.Size = new System.Drawing.Size(789, 454);
            ((System.ComponentModel.ISupportInitialize)(this.progressPictureBox)).EndInit();
            this.errorPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox progressPictureBox;
        private System.Windows.Forms.Label errorLabel;
        private System.Windows.Forms.Panel errorPanel;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.Panel panel1;
    }
}
