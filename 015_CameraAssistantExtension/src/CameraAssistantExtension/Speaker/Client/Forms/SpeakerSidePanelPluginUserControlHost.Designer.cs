using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.Administration;
using CameraAssistantExtension.Speaker.Common.Config;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.Speaker.Client.Forms
{
    public class SpeakerSidePanelPluginUserControlHost : SidePanelUserControl
    {
        private SpeakerSidePanelPluginUserControl speakerSidePanelPluginUserControl1;
        private IContainer components = null;

        public SpeakerSidePanelPluginUserControlHost(System.Collections.Generic.List<AudioGroup> speakerList)
        {
            InitializeComponent();

            using (var graphics = CreateGraphics())
            {
                var xDpi = (int)graphics.DpiX;

                if (xDpi != 96)
                {
                    speakerSidePanelPluginUserControl1.Hide();

                    var label = new Label
                    {
                        Dock = DockStyle.Fill,
                        Text = Resources.IncorrectDPI
                    };

                    this.Controls.Add(label);
                    return;
                }

                this.Dock = DockStyle.Fill;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                Margin = new Padding(0, 0, 0, 0);

                speakerSidePanelPluginUserControl1.SetAudioConfiguration(speakerList);
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpeakerSidePanelPluginUserControlHost));
            this.speakerSidePanelPluginUserControl1 = new CameraAssistantExtension.Speaker.Client.Forms.SpeakerSidePanelPluginUserControl();
            this.SuspendLayout();
            // 
            // speakerSidePanelPluginUserControl1
            // 
            resources.ApplyResources(this.speakerSidePanelPluginUserControl1, "speakerSidePanelPluginUserControl1");
            this.speakerSidePanelPluginUserControl1.BackColor = System.Drawing.SystemColors.Control;
            this.speakerSidePanelPluginUserControl1.Name = "speakerSidePanelPluginUserControl1";
            // 
            // SpeakerSidePanelPluginUserControlHost
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.speakerSidePanelPluginUserControl1);
            this.Name = "SpeakerSidePanelPluginUserControlHost";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
