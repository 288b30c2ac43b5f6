/*
 * Draws one device row from fixed child bounds and reacts to mouse releases on the row or any
 * child. A left release marks the row selected and raises OnSelected. A right release raises
 * OnContextMenuNeeded and shows whatever menu the handler puts into the event arguments. Colours
 * follow the current theme and the selection flag, while the status dot and update marker are set
 * from outside through DeviceStatus and IsUpdate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    /// <summary>
    /// One row of the device list: the device's icon, name and address, a status dot and an
    /// update marker. A left click selects it; a right click asks for a context menu.
    /// </summary>
    internal class DeviceControl : UserControl, ISupportTheme
    {
        private readonly PictureBox icon = new PictureBox();
        private readonly Label nameLabel = new Label();
        private readonly Label addressLabel = new Label();
        private readonly PictureBox statusIcon = new PictureBox();
        private readonly PictureBox updateIcon = new PictureBox();
        private Theme theme = new Theme();
        private bool isSelected;
        private bool isUpdate;
        /// <summary>
        /// Starts as Unknown, which matches the empty status image the row has until a status is
        /// set.
        /// </summary>
        private DeviceStatus deviceStatus = DeviceStatus.Unknown;

        public DeviceControl(Device device)
        {
            Device = device;
            Dock = DockStyle.Top;
            // Rows dock to the top at a fixed 40 px, and the child bounds below are laid out for
            // that height.
            Height = 40;
            Margin = new Padding(0);
            Cursor = Cursors.Hand;

            icon.Image = GetDeviceImage(device.DeviceType);
            icon.SizeMode = PictureBoxSizeMode.CenterImage;
            // Children get fixed pixel bounds and no anchoring, so they keep their positions when
            // the row is resized.
            icon.SetBounds(4, 0, 24, 40);
            nameLabel.Text = device.Name;
            nameLabel.AutoEllipsis = true;
            nameLabel.SetBounds(32, 4, 150, 16);
            addressLabel.Text = device.Host;
            addressLabel.AutoEllipsis = true;
            addressLabel.SetBounds(32, 20, 150, 16);
            statusIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            statusIcon.SetBounds(184, 0, 16, 40);
            updateIcon.Image = Resources.Upgrade_18x18;
            updateIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            updateIcon.SetBounds(164, 0, 18, 40);
            updateIcon.Visible = false;
            Controls.AddRange(new Control[] { icon, nameLabel, addressLabel, updateIcon, statusIcon });

            foreach (Control control in Controls)
            {
                // Mouse events go to the child under the pointer, so each child forwards its
                // MouseUp to this control's handler; the coordinates stay relative to the child,
                // but only the button is used.
                control.MouseUp += (s, e) => OnMouseUp(e);
            }
        }

        public event EventHandler OnSelected;

        public event ContextMenuStripNeededEventHandler OnContextMenuNeeded;

        public Device Device { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Setting the same value does nothing, so a repeated left click on a selected row
                // raises no second OnSelected.
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                UpdateColors();
                // A selection made in code is announced like a click, so the list follows it.
                if (value)
                {
                    OnSelected?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsUpdate
        {
            get => isUpdate;
            set
            {
                // No equality check here: each set updates the marker's visibility directly.
                isUpdate = value;
                updateIcon.Visible = value;
            }
        }

        public DeviceStatus DeviceStatus
        {
            get => deviceStatus;
            set
            {
                deviceStatus = value;
                // The image is rebuilt on every set, even when the status has not changed.
                statusIcon.Image = GetStatusImage(value);
            }
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;
            UpdateColors();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                IsSelected = true;
            }
            else if (e.Button == MouseButtons.Right)
            {
                var args = new ContextMenuStripNeededEventArgs(Device);
                OnContextMenuNeeded?.Invoke(this, args);
                // Nothing is shown when no handler sets a menu; the menu opens at the pointer's
                // screen position.
                args.ContextMenuStrip?.Show(Cursor.Position);
            }
        }

        private void UpdateColors()
        {
            // Unselected address text keeps a fixed grey instead of the theme's fore colour.
            BackColor = isSelected ? theme.SelectedBackColor : theme.BackColor;
            nameLabel.ForeColor = isSelected ? theme.SelectedForeColor : theme.ForeColor;
            addressLabel.ForeColor = isSelected ? theme.SelectedForeColor : DraraDex.Grey7;
        }

        /// <summary>
        /// Online and Onboarded share one colour; Unknown and any other value return no image,
        /// which leaves the dot empty.
        /// </summary>
        private static Image GetStatusImage(DeviceStatus status)
        {
            switch (status)
            {
                case DeviceStatus.Online:
                case DeviceStatus.Onboarded:
                    return ImageManipulator.Colorize(Resources.StatusIcon, DraraDex.Green);
                case DeviceStatus.CanOnboard:
                    return ImageManipulator.Colorize(Resources.StatusIcon, DraraDex.Blue4);
                case DeviceStatus.Offline:
                    return ImageManipulator.Colorize(Resources.StatusIcon, DraraDex.Red);
                case DeviceStatus.Disabled:
                    return ImageManipulator.Colorize(Resources.StatusIcon, DraraDex.Grey4);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Types without an icon of their own, Output among them, get the generic device icon.
        /// </summary>
        private static Image GetDeviceImage(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.Radar:
                    return Resources.Radar_16x16;
                case DeviceType.Speaker:
                    return Resources.Speaker_16x16;
                case DeviceType.Camera:
                    return Resources.Camera_16x16;
                default:
                    return Resources.TelvonexDevices_16x16;
            }
        }
    }
}
