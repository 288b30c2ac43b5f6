namespace CameraAssistantExtension.Speaker.AudioEdge.Forms.SelectedZone
{
    using System.Windows.Controls;
    using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;

    /// <summary>
    /// Interaction logic for SelectedZoneBarControl.xaml.
    /// </summary>
    public partial class SelectedZoneBarControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectedZoneBarControl"/> class.
        /// </summary>
        public SelectedZoneBarControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Only the zone name is shown; a null zoneIn throws because Name is read unchecked.
        /// </summary>
        public void Initialize(AudioEdgeZone zoneIn)
        {
            this.SelectedAudioGroupLabel.Text = zoneIn.Name;
        }
    }
}
