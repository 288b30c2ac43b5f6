namespace CameraAssistantExtension.OperatorControls.UI
{
    partial class SelectedNodeHeader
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedNodeHeader));
            this.headerNameTable = new System.Windows.Forms.TableLayoutPanel();
            this.headerText = new System.Windows.Forms.Label();
            this.icon = new System.Windows.Forms.PictureBox();
            this.marqueeBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            this.headerNameTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.SuspendLayout();
            // 
            // headerNameTable
            // 
            this.headerNameTable.BackColor = System.Drawing.Color.DarkGray;
            resources.ApplyResources(this.headerNameTable, "headerNameTable");
            this.headerNameTable.Controls.Add(this.headerText, 0, 0);
            this.headerNameTable.Controls.Add(this.icon, 0, 0);
            this.headerNameTable.Controls.Add(this.marqueeBar, 0, 1);
            this.headerNameTable.Name = "headerNameTable";
            // 
            // headerText
            // 
            resources.ApplyResources(this.headerText, "headerText");
            this.headerText.Name = "headerText";
            // 
            // icon
            // 
            resources.ApplyResources(this.icon, "icon");
            this.icon.Image = global::CameraAssistantExtension.Properties.Resources.Camera_16x16;
            this.icon.Name = "icon";
            this.icon.TabStop = false;
            // 
            // marqueeBar
            // 
            this.marqueeBar.BackColor = System.Drawing.Color.DarkGray;
            this.headerNameTable.SetColumnSpan(this.marqueeBar, 2);
            resources.ApplyResources(this.marqueeBar, "marqueeBar");
            this.marqueeBar.Name = "marqueeBar";
            // 
            // SelectedNodeHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.Controls.Add(this.headerNameTable);
            this.Name = "SelectedNodeHeader";
            this.headerNameTable.ResumeLayout(false);
            this.headerNameTable.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel headerNameTable;
        private System.Windows.Forms.Label headerText;
        private System.Windows.Forms.PictureBox icon;
        private Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar;
    }
}
