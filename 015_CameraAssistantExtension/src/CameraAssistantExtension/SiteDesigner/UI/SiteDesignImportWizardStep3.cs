using Telvonex.OptimizerCommon.UI.Controls.Wizard;
using CameraAssistantExtension.SiteDesigner.UI.DevicePairing;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace CameraAssistantExtension.SiteDesigner.UI
{
    /// <summary>
    /// Third wizard page: each VMS device is paired with one device of the design (with a
    /// snapshot to tell them apart). The page is valid once at least one device is paired; the
    /// pairs go to the shared data when the page is left.
    /// </summary>
    internal class SiteDesignImportWizardStep3 : WizardStep
    {
        private readonly SiteDesignImportWizardData sharedData;
        private ElementHost elementHost1;
        private DevicePairingGrid devicePairingGrid1;
        private IContainer components = null;

        public SiteDesignImportWizardStep3(SiteDesignImportWizardData data)
        {
            InitializeComponent();
            sharedData = data;
            devicePairingGrid1.ViewModel.IsValidChanged += (o, e) => IsValid = devicePairingGrid1.ViewModel.IsValid;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            devicePairingGrid1.MainContent.IsEnabled = true;

            // One candidate per design device, shared by all rows, so a device paired in one row
            // shows as paired in the others.
            var candidates = sharedData.SiteDesign.Settings.Items.Devices.Select(d => new CandidateDevice(d)).ToList();
            var devicesToPair = sharedData.VmsDevices.Select(vmsDevice =>
            {
                var deviceToPair = new DeviceToPairViewModel(vmsDevice, candidates);
                deviceToPair.HasSameModelCandidates = candidates.Any(c => DevicePairingHelper.IsSameModel(deviceToPair, c.Device));
                return deviceToPair;
            }).ToList();
            devicePairingGrid1.ViewModel.InitDevicesToPairView(devicesToPair);
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            devicePairingGrid1.MainContent.IsEnabled = false;
            sharedData.PairedDevices = devicePairingGrid1.ViewModel.DevicesToPair
                .Where(d => d.SelectedSdDevice != null)
                .Select(d => new PairedDevice(d.Device, d.SelectedSdDevice.Device))
                .ToList();
            // A new pairing is applied by step 4 when it is reached.
            sharedData.ImportStepComplete = true;
        }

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
            this.elementHost1 = new ElementHost();
            this.devicePairingGrid1 = new DevicePairingGrid();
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
            this.elementHost1.Child = this.devicePairingGrid1;
            // 
            // SiteDesignImportWizardStep3
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.elementHost1);
            this.Font = new Font("Segoe UI", 8.25F);
            this.Name = "SiteDesignImportWizardStep3";
            this.Size = new Size(975, 659);
            this.ResumeLayout(false);
        }
    }
}
