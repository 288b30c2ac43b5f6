namespace PelreTro
{
    partial class SelectMountTypeForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectMountTypeForm));
            this.MountTypeComboBox = new System.Windows.Forms.ComboBox();
            this.lblSelectCameraMount = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // MountTypeComboBox
            // 
            this.MountTypeComboBox.BackColor = System.Drawing.SystemColors.ControlDark;
            this.MountTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MountTypeComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.MountTypeComboBox, "MountTypeComboBox");
            this.MountTypeComboBox.Name = "MountTypeComboBox";
            // 
            // lblSelectCameraMount
            // 
            resources.ApplyResources(this.lblSelectCameraMount, "lblSelectCameraMount");
            this.lblSelectCameraMount.Name = "lblSelectCameraMount";
            // 
            // OKButton
            // 
            resources.ApplyResources(this.OKButton, "OKButton");
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Name = "OKButton";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // panel
            // 
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Controls.Add(this.lblSelectCameraMount);
            this.panel.Controls.Add(this.OKButton);
            this.panel.Controls.Add(this.MountTypeComboBox);
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // SelectMountTypeForm
            // 
            this.AcceptButton = this.OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.panel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectMountTypeForm";
            this.ShowIcon = false;
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox MountTypeComboBox;
        private System.Windows.Forms.Label lblSelectCameraMount;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Panel panel;
    }
}
