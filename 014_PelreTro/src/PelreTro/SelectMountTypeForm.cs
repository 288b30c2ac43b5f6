/*
 * Borderless dialog for choosing a camera's mount type. The constructor applies theme colours and
 * fills the combo box with display strings for Ceiling, Wall and Desk. SetValue can preselect a
 * stored mount by enum name. On OK, the selected index is cast to DeviceMount, and its AsString
 * form is stored in MountType and tracked before the dialog closes. Combo positions and
 * DeviceMount values are used interchangeably, so their order must stay aligned.
 */
using PelreTro.Client.Data;
using System;
using System.Windows.Forms;
using VideoOS.Platform;

namespace PelreTro
{
    public partial class SelectMountTypeForm : Form
    {
        public SelectMountTypeForm()
        {
            VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            InitializeComponent();
            this.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.BorderColor;
            this.panel.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.BackgroundColor;
            this.lblSelectCameraMount.ForeColor = VideoOS.Platform.ClientControl.Instance.Theme.TextColor;
            this.OKButton.ForeColor = VideoOS.Platform.ClientControl.Instance.Theme.TextColor;
            this.OKButton.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.GradientStartColor;
            this.MountTypeComboBox.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.GradientStartColor;
            this.MountTypeComboBox.ForeColor = VideoOS.Platform.ClientControl.Instance.Theme.TextColor;
            // Items are inserted at fixed indexes because the selected index is cast straight to
            // DeviceMount, so position 1 must be Wall's numeric value.
            this.MountTypeComboBox.Items.Insert(0, CameraMountDescription.AsDisplayString(DeviceMount.Ceiling));
            this.MountTypeComboBox.Items.Insert(1, CameraMountDescription.AsDisplayString(DeviceMount.Wall));
            this.MountTypeComboBox.Items.Insert(2, CameraMountDescription.AsDisplayString(DeviceMount.Desk));
            this.OKButton.Click += this.btnOk_Click;
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // With nothing selected, MountType keeps its previous value.
            if (MountTypeComboBox.SelectedIndex < 0)
            {
                return;
            }
            var selectedMountType = (DeviceMount)MountTypeComboBox.SelectedIndex;
            // MountType holds CameraMountDescription.AsString output, not the display text shown
            // in the list.
            MountType = CameraMountDescription.AsString(selectedMountType);

            Tracker.Instance.TrackEvent("Mount Selected", "Mount", MountType);

            DialogResult = DialogResult.OK;
            Close();
        }

        public void SetValue(string mountType)
        {
            if (!string.IsNullOrEmpty(mountType))
            {
                // Enum.Parse takes an enum name such as "Wall" or a number; an unknown name throws
                // ArgumentException. Null or empty leaves the selection unchanged.
                DeviceMount deviceMount = (DeviceMount)Enum.Parse(typeof(DeviceMount), mountType);
                this.MountTypeComboBox.SelectedIndex = (int)deviceMount;
            }
        }

        /// <summary>
        /// Set by the OK handler; callers read it after the dialog returns OK.
        /// </summary>
        public string MountType { get; set; }
    }
}
