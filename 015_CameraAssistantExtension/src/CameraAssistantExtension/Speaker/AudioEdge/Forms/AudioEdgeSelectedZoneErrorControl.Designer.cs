using System.ComponentModel;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    partial class AudioEdgeSelectedZoneErrorControl
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                setupPagingSemaphore?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioEdgeSelectedZoneErrorControl));
            MainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            messageUserControl = new MessageUserControl();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            BtnSetupPaging = new System.Windows.Forms.Button();
            PicBoxLoader = new System.Windows.Forms.PictureBox();
            MainLayoutPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)PicBoxLoader).BeginInit();
            SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            resources.ApplyResources(MainLayoutPanel, "MainLayoutPanel");
            MainLayoutPanel.Controls.Add(tableLayoutPanel1, 0, 0);
            MainLayoutPanel.Controls.Add(tableLayoutPanel2, 0, 1);
            MainLayoutPanel.Name = "MainLayoutPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(messageUserControl, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // messageUserControl
            // 
            resources.ApplyResources(messageUserControl, "messageUserControl");
            messageUserControl.Name = "messageUserControl";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(BtnSetupPaging, 1, 0);
            tableLayoutPanel2.Controls.Add(PicBoxLoader, 0, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // BtnSetupPaging
            // 
            resources.ApplyResources(BtnSetupPaging, "BtnSetupPaging");
            BtnSetupPaging.Name = "BtnSetupPaging";
            BtnSetupPaging.UseVisualStyleBackColor = true;
            BtnSetupPaging.Click += BtnSetupPaging_Click;
            // 
            // PicBoxLoader
            // 
            resources.ApplyResources(PicBoxLoader, "PicBoxLoader");
            PicBoxLoader.Image = Properties.Resources.Loader1;
            PicBoxLoader.Name = "PicBoxLoader";
            PicBoxLoader.TabStop = false;
            // 
            // AudioEdgeSelectedZoneErrorControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Window;
            Controls.Add(MainLayoutPanel);
            Name = "AudioEdgeSelectedZoneErrorControl";
            MainLayoutPanel.ResumeLayout(false);
            MainLayoutPanel.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)PicBoxLoader).EndInit();
            ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel MainLayoutPanel;
        private System.Windows.Forms.Button BtnSetupPaging;
        private MessageUserControl messageUserControl;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.PictureBox PicBoxLoader;
    }
}
