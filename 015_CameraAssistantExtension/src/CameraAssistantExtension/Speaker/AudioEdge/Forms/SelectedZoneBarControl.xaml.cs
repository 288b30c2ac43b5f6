/*
 * Shows a selected audio zone in a bar: the constructor builds the generated layout, and
 * Initialize then copies the zone's name into the label.
 */
using System.Windows;
using System.Windows.Controls;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    public partial class SelectedZoneBarControl : UserControl
    {
        public SelectedZoneBarControl()
        {
            this.InitializeComponent();
        }
        public void Initialize(Common.AudioEdgeConfig.AudioEdgeZone zoneIn)
        {
            this.SelectedAudioGroupLabel.Text = zoneIn.Name;
        }
    }
}
