namespace CameraAssistantExtension.Speaker.Pro;

partial class AudioManagerProWrapperUserControl
{
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Integration.ElementHost elementHost1;
    private CameraAssistantExtension.Speaker.Pro.UI.AudioManagerProWpfUserControl audioManagerProWpfUserControl1;

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
        this.audioManagerProWpfUserControl1 = new CameraAssistantExtension.Speaker.Pro.UI.AudioManagerProWpfUserControl();
        this.SuspendLayout();
        // 
        // elementHost1
        // 
        this.elementHost1.AutoSize = true;
        this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.elementHost1.Location = new System.Drawing.Point(0, 0);
        this.elementHost1.Name = "elementHost1";
        this.elementHost1.Size = new System.Drawing.Size(639, 494);
        this.elementHost1.TabIndex = 0;
        this.elementHost1.Text = "elementHost1";
        this.elementHost1.Child = this.audioManagerProWpfUserControl1;
        // 
        // AudioManagerProWrapperUserControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.elementHost1);
        this.Name = "AudioManagerProWrapperUserControl";
        this.Size = new System.Drawing.Size(639, 494);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
