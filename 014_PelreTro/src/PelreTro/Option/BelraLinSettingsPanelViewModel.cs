/*
 * Holds the values edited in the dewarping options panel. The plugin assigns them and then calls
 * Init to record the starting snapshot and renderer settings. Close compares those with the
 * current values and shows a restart notice if either changed. Change notification is raised only
 * for EnableSnapshots, for SnapshotPath when it is picked in the folder dialog, and for
 * EnableAdminSettings in Init.
 */
using Telvonex.OptimizerCommon.UI.Elements;
using PelreTro.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelreTro.Option
{
    class BelraLinSettingsPanelViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BelraLinSettingsPanelViewModel()
        {
        }

        public void Init()
        {
            // Must run after the stored values are assigned. Otherwise the comparison in Close
            // starts from the default false.
            initialSnapshotAvailableState = this.EnableSnapshots;
            initialRenderer = this.CompatibilityRenderer;
            this.EnableAdminSettings = VideoDewarpDefinition.isAdmin;
            if(PropertyChanged != null)
            {
                // Raised by hand because the auto-property does not notify on its own.
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(EnableAdminSettings)));
            }
        }

        public void Close()
        {
            // Example: snapshots loaded as true and then turned off gives true != false, so the
            // notice is shown. Toggling a value back to its start shows nothing.
            if(initialSnapshotAvailableState != EnableSnapshots || initialRenderer != CompatibilityRenderer)
            {
                InfoDisplay infoDisplay = new InfoDisplay(Properties.Resources.ChangesRequireRestart);
                infoDisplay.ShowDialog();
            }
        }

        //
        // Sensitivity Tab
        //
        public int JoystickSensitivity
        {
            get;
            set;
        }

        private bool initialSnapshotAvailableState;
        private bool initialRenderer;

        //
        // Rendering Options
        //
        public bool CompatibilityRenderer
        {
            get;
            set;
        }

        public bool ShowFPS
        {
            get;
            set;
        }

        public bool ShowOverlay
        {
            get;
            set;
        }

        private bool enableSnapshots;
        public bool EnableSnapshots
        {
            get
            {
                return enableSnapshots;
            }
            set
            {
                // Raises PropertyChanged only on a real change; setting the same value again is
                // silent.
                if(enableSnapshots != value)
                {
                    enableSnapshots = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(EnableSnapshots)));
                    }
                }
            }
        }

        public string SnapshotPath
        {
            get;
            set;
        }

        public bool DynamicResolution
        {
            get;
            set;
        }

        public bool AllowOperatorControl
        {
            get;
            set;
        }

        public bool EnableAdminSettings
        {
            get;
            set;
        }        

        public void OpenFolderBrowserDialog()
        {
            var dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The path changes only when the dialog returns OK. Cancelling keeps the old path.
                SnapshotPath = dialog.SelectedPath;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(SnapshotPath)));
                }
            }
        }
    }
}
