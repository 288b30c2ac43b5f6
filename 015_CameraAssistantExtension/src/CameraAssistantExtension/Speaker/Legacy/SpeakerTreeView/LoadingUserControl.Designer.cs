using System.Windows.Forms;

using Telvonex.OptimizerCommon.Services.SpeakerManager;
using VideoOS.Platform;
using VideoOS.Platform.UI;

namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
    /// <summary>
    /// Shows a loading control
    /// </summary>
    public partial class LoadingUserControl : UserControl
    {
        private int currentAmount = 0;
        private int finishAmount = 0;

        public LoadingUserControl()
        {
            InitializeComponent();
        }

        public void Init(int finishAmount)
        {
            this.finishAmount = finishAmount;
        }

        public void Start()
        {
            this.Show();
        }

        public void Stop()
        {
            this.Hide();
        }

        public void ObjectLoaded()
        {
            currentAmount++;

            this.UpdateText();
        }

        private void UpdateText()
        {
            this.LoadingLabel.Text = currentAmount.ToString() + "/" + finishAmount.ToString();

            this.LoadingLabel.Invalidate();
            this.LoadingLabel.Update();
            this.LoadingLabel.Refresh();
        }
    }
}
