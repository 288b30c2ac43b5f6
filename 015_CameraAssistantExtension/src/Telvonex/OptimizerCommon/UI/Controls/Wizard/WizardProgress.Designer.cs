using System.ComponentModel;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardProgress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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

        #region Design

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardProgress));
            this.MainLayoutPanel = new TableLayoutPanel();
            this.SuspendLayout();
            // 
            // MainLayoutPanel
            // 
            resources.ApplyResources(this.MainLayoutPanel, "MainLayoutPanel");
            this.MainLayoutPanel.Name = "MainLayoutPanel";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.MainLayoutPanel);
            this.Name = "WizardProgress";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Collections.Generic.List<WizardStep> steps;
        private System.Collections.Generic.Dictionary<PictureBox, WizardStep> stepIcons;
        private TableLayoutPanel MainLayoutPanel;
    }
}
