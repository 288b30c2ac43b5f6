using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// Modal message box of the product: the message and an OK button. The caller shows it with
    /// ShowDialog.
    /// </summary>
    public class InfoDisplay : OptimizerForm
    {
        private readonly Label messageLabel;
        private readonly Button okButton;

        public InfoDisplay(string message)
        {
            messageLabel = new Label
            {
                AutoSize = true,
                MaximumSize = new Size(400, 0),
                Margin = new Padding(12),
                Text = message
            };
            okButton = new Button
            {
                Text = "OK",
                DialogResult = DialogResult.OK,
                Anchor = AnchorStyles.Right,
                Margin = new Padding(12)
            };

            var layout = new TableLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ColumnCount = 1,
                RowCount = 2,
                Dock = DockStyle.Fill
            };
            layout.Controls.Add(messageLabel, 0, 0);
            layout.Controls.Add(okButton, 0, 1);

            SuspendLayout();
            Controls.Add(layout);
            AcceptButton = okButton;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            MinimumSize = new Size(300, 0);
            ResumeLayout(true);
        }

        public string Message => messageLabel.Text;

        /// <summary>
        /// Shows the message without blocking the caller, titled with the part that raised it.
        /// </summary>
        public void ShowAsNotification(string source)
        {
            Text = source;
            Show();
        }
    }
}
