namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
  partial class DeviceInfoPane
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceInfoPane));
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.serialNumberLabel = new System.Windows.Forms.Label();
      this.addressLabel = new System.Windows.Forms.Label();
      this.modelLabel = new System.Windows.Forms.Label();
      this.menuButton = new System.Windows.Forms.PictureBox();
      this.nameLabel = new System.Windows.Forms.Label();
      this.devicePictureBox = new System.Windows.Forms.PictureBox();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.menuButton)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.devicePictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.serialNumberLabel, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.addressLabel, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.modelLabel, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.menuButton, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.nameLabel, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.devicePictureBox, 0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // serialNumberLabel
      // 
      this.serialNumberLabel.AutoEllipsis = true;
      this.tableLayoutPanel1.SetColumnSpan(this.serialNumberLabel, 2);
      resources.ApplyResources(this.serialNumberLabel, "serialNumberLabel");
      this.serialNumberLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.serialNumberLabel.Name = "serialNumberLabel";
      // 
      // addressLabel
      // 
      this.addressLabel.AutoEllipsis = true;
      this.tableLayoutPanel1.SetColumnSpan(this.addressLabel, 2);
      resources.ApplyResources(this.addressLabel, "addressLabel");
      this.addressLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.addressLabel.Name = "addressLabel";
      // 
      // modelLabel
      // 
      this.modelLabel.AutoEllipsis = true;
      this.tableLayoutPanel1.SetColumnSpan(this.modelLabel, 2);
      resources.ApplyResources(this.modelLabel, "modelLabel");
      this.modelLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.modelLabel.Name = "modelLabel";
      // 
      // menuButton
      // 
      resources.ApplyResources(this.menuButton, "menuButton");
      this.menuButton.Image = global::CameraAssistantExtension.Properties.Resources.More_16x16;
      this.menuButton.Name = "menuButton";
      this.menuButton.TabStop = false;
      this.menuButton.Click += new System.EventHandler(this.MenuButton_Click);
      // 
      // nameLabel
      // 
      this.nameLabel.AutoEllipsis = true;
      resources.ApplyResources(this.nameLabel, "nameLabel");
      this.nameLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.nameLabel.Name = "nameLabel";
      // 
      // devicePictureBox
      // 
      resources.ApplyResources(this.devicePictureBox, "devicePictureBox");
      this.devicePictureBox.Image = global::CameraAssistantExtension.Properties.Resources.TelvonexDevices_16x16;
      this.devicePictureBox.Name = "devicePictureBox";
      this.devicePictureBox.TabStop = false;
      // 
      // DeviceInfoPane
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "DeviceInfoPane";
      this.tableLayoutPanel1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.menuButton)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.devicePictureBox)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.PictureBox menuButton;
    private System.Windows.Forms.Label serialNumberLabel;
    private System.Windows.Forms.Label addressLabel;
    private System.Windows.Forms.Label modelLabel;
    private System.Windows.Forms.Label nameLabel;
    private System.Windows.Forms.PictureBox devicePictureBox;
  }
}
