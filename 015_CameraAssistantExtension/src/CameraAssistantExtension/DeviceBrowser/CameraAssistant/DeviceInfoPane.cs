namespace CameraAssistantExtension.DeviceBrowser.CameraAssistant
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  using Telvonex.OptimizerCommon.UI.Util;
  using Telvonex.OptimizerCommon.Util;

  using Properties;
  /// <summary>
  /// User control for device information
  /// </summary>
  public partial class DeviceInfoPane : UserControl {
    private Device device;

    /// <summary>
    ///  Initializes a new instance of the <see cref="DeviceInfoPane" /> class.
    /// </summary>
    public DeviceInfoPane()
    {
      this.InitializeComponent();
      this.BackColor = DraraDex.Grey2;
      // Assigning null through the property hides the picture and the menu button and blanks the
      // labels, so the pane starts empty until a device is set.
      this.Device = null;
    }

    /// <summary>
    /// Event triggered when menu button is clicked
    /// </summary>
    public event EventHandler OnMenuButtonClicked;
    /// <summary>
    /// Gets and sets the device whose information should be used.
    /// Setting a null argument will clear the information.
    /// </summary>
    internal Device Device {
      get
        => device;

      set {
        device = value;
        // On null, only visibility changes; the last image stays on the hidden picture box.
        devicePictureBox.Visible = device != null;
        menuButton.Visible = device != null;

        if (device != null)
        {
          devicePictureBox.Image = GetDeviceTypeImage(device.DeviceType);
          nameLabel.Text = device.Name;
          modelLabel.Text = Resources.DeviceModel + ": " + device.Model;
          addressLabel.Text = Resources.DeviceAddress + ": " + device.Address;
          serialNumberLabel.Text = Resources.DeviceSerialNumber + ": " + device.SerialNumber;
        }
        else
        {
          nameLabel.Text = string.Empty;
          modelLabel.Text = string.Empty;
          addressLabel.Text = string.Empty;
          serialNumberLabel.Text = string.Empty;
        }
      }
    }

    /// <summary>
    /// Device types without a case here fall back to the generic devices icon.
    /// </summary>
    private Image GetDeviceTypeImage(DeviceType deviceType) {
      switch (deviceType) {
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

    /// <summary>
    /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        components?.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Raised with this pane as sender and empty args, so subscribers never see the inner picture
    /// box or its click args.
    /// </summary>
    private void MenuButton_Click(object sender, EventArgs e) {
      this.OnMenuButtonClicked?.Invoke(this, EventArgs.Empty);
    }
  }
}
