/*
 * Hosts the WPF audio manager control inside a Windows Forms user control that fills its parent.
 * It exposes the hosted WPF control so callers can reach its view model.
 */
using System.Windows.Forms;
using CameraAssistantExtension.Speaker.Pro.UI;

namespace CameraAssistantExtension.Speaker.Pro;

public partial class AudioManagerProWrapperUserControl : UserControl
{
    public AudioManagerProWrapperUserControl()
    {
        InitializeComponent();
        Dock = DockStyle.Fill;
    }

    internal AudioManagerProWpfUserControl AudioManagerProWpfUserControl =>
        elementHost1.Child as AudioManagerProWpfUserControl;
}
