/*
 * Hosts the WPF project overview inside a WinForms wizard page and loads it afresh each time the
 * page is entered. Activation resets the overview, marks the page invalid and starts an
 * asynchronous load with a new cancellation source. Deactivation cancels that load and disables
 * the content. The page takes the view model's validity only when a load finishes without being
 * cancelled.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// Second wizard page: loads the chosen design and the VMS devices and shows an overview of
    /// both. The page is valid once both are loaded.
    /// </summary>
    internal class SiteDesignImportWizardStep2 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private CancellationTokenSource cts;
        private ElementHost elementHost1;
        private Step2.ProjectOverview projectOverview1;
        private IContainer components = null;

        public SiteDesignImportWizardStep2(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            projectOverview1.MainContent.IsEnabled = true;
            projectOverview1.InitUI();
            // The page stays invalid until LoadAsync below completes and sets it.
            IsValid = false;
            // Each activation gets its own source, so cancelling on leave only affects the load
            // started by that visit.
            cts = new CancellationTokenSource();
            // The task is not awaited here; it is passed to Track with the tracker and an
            // operation name.
            LoadAsync(cts.Token).Track(Tracker.Instance, "Load Site Design And VMS Devices");
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            cts?.Cancel();
            projectOverview1.MainContent.IsEnabled = false;
        }

        private async Task LoadAsync(CancellationToken ct)
        {
            await projectOverview1.ViewModel.LoadAsync(sharedData, ct);
            // If the page was left during the load, its token is cancelled and the result is
            // dropped. A stale load that ends after the page is entered again therefore cannot set
            // IsValid.
            if (!ct.IsCancellationRequested)
            {
                IsValid = projectOverview1.ViewModel.IsValid;
            }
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
            this.elementHost1 = new ElementHost();
            this.projectOverview1 = new Step2.ProjectOverview();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Margin = new Padding(0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(975, 659);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Child = this.projectOverview1;
            // 
            // SiteDesignImportWizardStep2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.elementHost1);
            this.Font = new Font("Segoe UI", 8.25F);
            this.Name = "SiteDesignImportWizardStep2";
            this.Size = new Size(975, 659);
            this.ResumeLayout(false);
        }
    }
}
