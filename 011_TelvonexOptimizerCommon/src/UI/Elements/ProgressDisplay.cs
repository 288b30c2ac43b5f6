using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A small window that shows a task going on (Show) and then its outcome (Close with a message):
    /// a success closes by itself after the given time, anything else waits for OK.
    /// </summary>
    public class ProgressDisplay : OptimizerForm
    {
        private readonly Label messageLabel;
        private readonly Button okButton;
        private readonly ProgressBar progressBar;
        private readonly Timer closeTimer = new Timer();

        public ProgressDisplay(string message)
        {
            messageLabel = new Label { AutoSize = true, MaximumSize = new Size(360, 0), Margin = new Padding(12), Text = message };
            progressBar = new ProgressBar { Style = ProgressBarStyle.Marquee, Width = 300, Margin = new Padding(12) };
            okButton = new Button { Text = "OK", Anchor = AnchorStyles.Right, Margin = new Padding(12), Visible = false };
            okButton.Click += (s, e) => base.Close();
            closeTimer.Tick += (s, e) =>
            {
                closeTimer.Stop();
                base.Close();
            };

            var layout = new TableLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 1,
                RowCount = 3,
                Dock = DockStyle.Fill
            };
            layout.Controls.Add(messageLabel, 0, 0);
            layout.Controls.Add(progressBar, 0, 1);
            layout.Controls.Add(okButton, 0, 2);

            SuspendLayout();
            Controls.Add(layout);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            MinimumSize = new Size(320, 0);
            ResumeLayout(true);
        }

        public string Message => messageLabel.Text;

        /// <summary>Where the window's top left corner goes on the screen.</summary>
        public Point WindowLocation
        {
            get { return Location; }
            set { Location = value; }
        }

        /// <summary>Shows the outcome and waits for OK.</summary>
        public void Close(string message)
        {
            Close(message, false, 0);
        }

        /// <summary>Shows the outcome; a success closes after closeAfterMs, anything else waits for OK.</summary>
        public void Close(string message, bool success, int closeAfterMs)
        {
            messageLabel.Text = message;
            progressBar.Visible = false;
            if (success && closeAfterMs > 0)
            {
                closeTimer.Interval = closeAfterMs;
                closeTimer.Start();
            }
            else
            {
                okButton.Visible = true;
                AcceptButton = okButton;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                closeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
