using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    public partial class WizardFormBase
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardFormBase));
            this.mainLayoutPanel = new TableLayoutPanel();
            this.footerLayoutPanel = new TableLayoutPanel();
            this.FooterBtnLayoutPanel = new TableLayoutPanel();
            this.nextBtn = new Button();
            this.backBtn = new Button();
            this.FooterTopBorder = new Panel();
            this.progressLayoutPanel = new TableLayoutPanel();
            this.wizardProgress = new WizardProgress();
            this.StepContainer = new Panel();
            this.mainLayoutPanel.SuspendLayout();
            this.footerLayoutPanel.SuspendLayout();
            this.FooterBtnLayoutPanel.SuspendLayout();
            this.progressLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainLayoutPanel
            // 
            resources.ApplyResources(this.mainLayoutPanel, "mainLayoutPanel");
            this.mainLayoutPanel.Controls.Add(this.footerLayoutPanel, 0, 2);
            this.mainLayoutPanel.Controls.Add(this.progressLayoutPanel, 0, 0);
            this.mainLayoutPanel.Controls.Add(this.StepContainer, 0, 1);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            // 
            // footerLayoutPanel
            // 
            resources.ApplyResources(this.footerLayoutPanel, "footerLayoutPanel");
            this.footerLayoutPanel.Controls.Add(this.FooterBtnLayoutPanel, 0, 1);
            this.footerLayoutPanel.Controls.Add(this.FooterTopBorder, 0, 0);
            this.footerLayoutPanel.Name = "footerLayoutPanel";
            // 
            // FooterBtnLayoutPanel
            // 
            resources.ApplyResources(this.FooterBtnLayoutPanel, "FooterBtnLayoutPanel");
            this.FooterBtnLayoutPanel.Controls.Add(this.nextBtn, 2, 0);
            this.FooterBtnLayoutPanel.Controls.Add(this.backBtn, 1, 0);
            this.FooterBtnLayoutPanel.Name = "FooterBtnLayoutPanel";
            // 
            // nextBtn
            // 
            resources.ApplyResources(this.nextBtn, "nextBtn");
            this.nextBtn.Name = "nextBtn";
            this.nextBtn.UseVisualStyleBackColor = true;
            this.nextBtn.Click += new EventHandler(this.NextBtn_Click);
            // 
            // backBtn
            // 
            resources.ApplyResources(this.backBtn, "backBtn");
            this.backBtn.Name = "backBtn";
            this.backBtn.UseVisualStyleBackColor = true;
            this.backBtn.Click += new EventHandler(this.BackBtn_Click);
            // 
            // FooterTopBorder
            // 
            this.FooterTopBorder.BackColor = Color.LightGray;
            resources.ApplyResources(this.FooterTopBorder, "FooterTopBorder");
            this.FooterTopBorder.Name = "FooterTopBorder";
            // 
            // progressLayoutPanel
            // 
            resources.ApplyResources(this.progressLayoutPanel, "progressLayoutPanel");
            this.progressLayoutPanel.Controls.Add(this.wizardProgress, 1, 0);
            this.progressLayoutPanel.Name = "progressLayoutPanel";
            // 
            // wizardProgress
            // 
            resources.ApplyResources(this.wizardProgress, "wizardProgress");
            this.wizardProgress.Name = "wizardProgress";
            this.wizardProgress.ShowLabel = false;
            // 
            // StepContainer
            // 
            resources.ApplyResources(this.StepContainer, "StepContainer");
            this.StepContainer.Name = "StepContainer";
            // 
            // WizardFormBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.mainLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = "WizardFormBase";
            this.mainLayoutPanel.ResumeLayout(false);
            this.mainLayoutPanel.PerformLayout();
            this.footerLayoutPanel.ResumeLayout(false);
            this.footerLayoutPanel.PerformLayout();
            this.FooterBtnLayoutPanel.ResumeLayout(false);
            this.FooterBtnLayoutPanel.PerformLayout();
            this.progressLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel mainLayoutPanel;
        private TableLayoutPanel footerLayoutPanel;
        private Button backBtn;
        private Button nextBtn;
        private readonly System.Collections.Generic.List<WizardStep> steps = new System.Collections.Generic.List<WizardStep>();
        private int currentStepIndex = -1;
        private WizardProgress wizardProgress;
        private TableLayoutPanel progressLayoutPanel;
        private Panel StepContainer;
        private TableLayoutPanel FooterBtnLayoutPanel;
        private Panel FooterTopBorder;
    }
}
