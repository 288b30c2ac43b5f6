/*
 * Hosts the WPF import-method selection inside a WinForms wizard page and mirrors its view model's
 * validity into the page's IsValid. The constructor hands the shared wizard data to the selection
 * and wires two view model events. One carries validity changes, and the other is the request to
 * show the last results, which is raised again with this page as the sender. Activation enables
 * the hosted content and reads validity again, and deactivation disables it.
 */
using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// First wizard page: the design is chosen by access code or as a local .asds file. The page is
    /// valid while the view model holds a well-formed code or a loaded file.
    /// </summary>
    internal class SiteDesignImportWizardStep1 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private ElementHost elementHost1;
        private Step1.ImportMethodSelection importMethodSelection1;
        private IContainer components = null;

        public SiteDesignImportWizardStep1(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            importMethodSelection1.Init(sharedData);
            // This handler stays subscribed for the page's whole lifetime, so IsValid follows the
            // view model even while the page is inactive.
            importMethodSelection1.ViewModel.IsValidChanged += (o, e) => IsValid = importMethodSelection1.ViewModel.IsValid;
            importMethodSelection1.ViewModel.ShowLastResultsRequested += (o, e) => ShowLastResultsRequested?.Invoke(this, e);
        }

        /// <summary>
        /// Raised when the user asks for the results of the last import.
        /// </summary>
        public event EventHandler ShowLastResultsRequested;

        protected override void OnActivated()
        {
            base.OnActivated();
            importMethodSelection1.MainContent.IsEnabled = true;
            IsValid = importMethodSelection1.ViewModel.IsValid;
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            importMethodSelection1.MainContent.IsEnabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Nothing in this class assigns components, so the null-conditional call is what
                // stops this line from throwing.
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.importMethodSelection1 = new Step1.ImportMethodSelection();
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
            this.elementHost1.Child = this.importMethodSelection1;
            // 
            // SiteDesignImportWizardStep1
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.elementHost1);
            this.Font = new Font("Segoe UI", 8.25F);
            this.Name = "SiteDesignImportWizardStep1";
            this.Size = new Size(975, 659);
            this.ResumeLayout(false);
        }
    }
}
