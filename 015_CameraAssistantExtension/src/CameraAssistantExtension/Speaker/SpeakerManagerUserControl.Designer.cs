namespace CameraAssistantExtension.Speaker;

partial class SpeakerManagerUserControl
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel panel1;

    private void InitializeComponent()
    {
        this.panel1 = new System.Windows.Forms.Panel();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.panel1.Location = new System.Drawing.Point(0, 0);
        this.panel1.Name = "panel1";
        this.panel1.Size = new System.Drawing.Size(685, 553);
        this.panel1.TabIndex = 0;
        // 
        // SpeakerManagerUserControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.Controls.Add(this.panel1);
        this.Name = "SpeakerManagerUserControl";
        this.Size = new System.Drawing.Size(685, 553);
        this.ResumeLayout(false);
    }
}
