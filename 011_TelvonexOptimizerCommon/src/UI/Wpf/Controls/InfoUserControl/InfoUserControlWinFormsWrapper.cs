/*
 * Places the two labels in the middle rows of a four-row table. Each outer row takes half of the
 * spare height, so the title and description sit vertically centred at any control size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls.InfoUserControl
{
    /// <summary>
    /// A notice shown in a WinForms screen in place of its content: a bold title over a wrapped
    /// description, centred.
    /// </summary>
    public class InfoUserControlWinFormsWrapper : UserControl
    {
        public InfoUserControlWinFormsWrapper(string title, string description)
        {
            // A maximum width of 500 with height 0 makes the auto-sized label wrap at 500 pixels
            // and grow downward. Anchor None centres it horizontally in its cell.
            var titleLabel = new Label { Text = title, AutoSize = true, MaximumSize = new Size(500, 0), Anchor = AnchorStyles.None, Margin = new Padding(3, 3, 3, 8) };
            titleLabel.Font = new Font(titleLabel.Font, FontStyle.Bold);
            var descriptionLabel = new Label { Text = description, AutoSize = true, MaximumSize = new Size(500, 0), Anchor = AnchorStyles.None };

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            layout.Controls.Add(titleLabel, 0, 1);
            layout.Controls.Add(descriptionLabel, 0, 2);
            Controls.Add(layout);
        }
    }
}
