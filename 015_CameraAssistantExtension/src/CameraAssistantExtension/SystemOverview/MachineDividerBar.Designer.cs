namespace CameraAssistantExtension.SystemOverview
{
    partial class MachineDividerBar
    {
        private System.Windows.Forms.Panel panelDividerBar;
        private System.Windows.Forms.Button buttonExpandCollapse;
        private System.Windows.Forms.Label labelMachineType;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            panelDividerBar = new System.Windows.Forms.Panel();
            buttonExpandCollapse = new System.Windows.Forms.Button();
            labelMachineType = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // panelDividerBar
            panelDividerBar.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                      | System.Windows.Forms.AnchorStyles.Right);
            panelDividerBar.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panelDividerBar.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            panelDividerBar.Location = new System.Drawing.Point(152, 11);
            panelDividerBar.Name = "panelDividerBar";
            panelDividerBar.Size = new System.Drawing.Size(1420, 2);
            panelDividerBar.TabIndex = 5;

            // buttonExpandCollapse
            buttonExpandCollapse.BackgroundImage = Properties.Resources.buttonDropDownArrow;
            buttonExpandCollapse.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            buttonExpandCollapse.FlatAppearance.BorderSize = 0;
            buttonExpandCollapse.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            buttonExpandCollapse.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            buttonExpandCollapse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            buttonExpandCollapse.Location = new System.Drawing.Point(3, 1);
            buttonExpandCollapse.Name = "buttonExpandCollapse";
            buttonExpandCollapse.Size = new System.Drawing.Size(33, 20);
            buttonExpandCollapse.TabIndex = 4;
            buttonExpandCollapse.UseVisualStyleBackColor = true;
            buttonExpandCollapse.Click += new System.EventHandler(ButtonExpandCollapse_Click);

            // labelMachineType
            labelMachineType.AutoSize = true;
            labelMachineType.Location = new System.Drawing.Point(40, 5);
            labelMachineType.Name = "labelMachineType";
            labelMachineType.Size = new System.Drawing.Size(103, 13);
            labelMachineType.TabIndex = 3;
            labelMachineType.Text = "Management Server";

            // MachineDividerBar
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(panelDividerBar);
            this.Controls.Add(buttonExpandCollapse);
            this.Controls.Add(labelMachineType);
            this.Name = "MachineDividerBar";
            this.Size = new System.Drawing.Size(1580, 25);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
