/*
 * Runs the wizard step that applies the imported site design to the VMs. Each activation after a
 * completed import starts the hosted WPF view model's asynchronous setup with a fresh cancellation
 * token. The step's IsValid mirrors that view model through its IsValidChanged event. Leaving the
 * step cancels the work and hands the view model's Results to the shared wizard data, where the
 * results step reads them.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    internal class SiteDesignImportWizardStep4 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private CancellationTokenSource cts;
        private TableLayoutPanel containerPanel;
        private TableLayoutPanel mainLayoutPanel;
        private ElementHost elementHost1;
        private Step4.ApplyDesignOnVms applyDesignOnVms1;
        private IContainer components = null;

        public SiteDesignImportWizardStep4(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            // Subscribed once here, so IsValid follows the view model for the whole lifetime of
            // the step.
            applyDesignOnVms1.ViewModel.IsValidChanged += ApplyDesignOnVms_IsValidChanged;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            applyDesignOnVms1.MainContent.IsEnabled = true;
            Update();

            // Setup only starts after the import has completed; the results step clears this flag,
            // so coming back here from it does not run the setup again.
            if (sharedData.ImportStepComplete)
            {
                cts = new CancellationTokenSource();
                // Held false so the wizard cannot move on until the view model reports valid
                // through ApplyDesignOnVms_IsValidChanged.
                IsValid = false;
                applyDesignOnVms1.ViewModel.InitVmsSetupAsync(sharedData, cts.Token).Track(Tracker.Instance, "Start Apply Design Settings On Vms");
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            cts?.Cancel();
            // Results are copied even when the setup was cancelled part way, so the next step
            // receives whatever the view model holds at this moment.
            sharedData.ImportResults = applyDesignOnVms1.ViewModel.Results;
            applyDesignOnVms1.MainContent.IsEnabled = false;
        }
        private void ApplyDesignOnVms_IsValidChanged(object sender, EventArgs e)
        {
            IsValid = applyDesignOnVms1.ViewModel.IsValid;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                cts?.Cancel();
                cts?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.containerPanel = new TableLayoutPanel();
            this.mainLayoutPanel = new TableLayoutPanel();
            this.elementHost1 = new ElementHost();
            this.applyDesignOnVms1 = new Step4.ApplyDesignOnVms();
            this.containerPanel.SuspendLayout();
            this.mainLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // containerPanel
            // 
            this.containerPanel.ColumnCount = 1;
            this.containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.containerPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.containerPanel.Controls.Add(this.mainLayoutPanel, 0, 0);
            this.containerPanel.Dock = DockStyle.Fill;
            this.containerPanel.Location = new Point(0, 0);
            this.containerPanel.Name = "containerPanel";
            this.containerPanel.RowCount = 1;
            this.containerPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.containerPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.containerPanel.Size = new Size(975, 659);
            this.containerPanel.TabIndex = 0;
            // 
            // mainLayoutPanel
            // 
            this.mainLayoutPanel.ColumnCount = 1;
            this.mainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.mainLayoutPanel.Controls.Add(this.elementHost1, 0, 0);
            this.mainLayoutPanel.Dock = DockStyle.Fill;
            this.mainLayoutPanel.Location = new Point(3, 3);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            this.mainLayoutPanel.RowCount = 1;
            this.mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.mainLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.mainLayoutPanel.Size = new Size(969, 653);
            this.mainLayoutPanel.TabIndex = 0;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Margin = new Padding(0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(969, 653);
            this.elementHost1.TabIndex = 1;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.applyDesignOnVms1;
            // 
            // SiteDesignImportWizardStep4
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.containerPanel);
            this.Font = new Font("Segoe UI", 8.25F);
            this.Name = "SiteDesignImportWizardStep4";
            this.Size = new Size(975, 659);
            this.containerPanel.ResumeLayout(false);
            this.mainLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
