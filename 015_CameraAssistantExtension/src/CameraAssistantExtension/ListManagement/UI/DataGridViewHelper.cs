using Telvonex.OptimizerCommon.UI;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.ListManagement.UI
{
    /// <summary>
    /// Every call builds new style objects, so each grid gets its own copies.
    /// </summary>
    internal class DataGridViewHelper
    {

        /// <summary>
        /// Apply a custom style for the DataGridView.
        /// </summary>
        /// <param name="dgv">The target DataGridView.</param>
        /// <param name="theme">Theme to use.</param>
        /// <param name="autoSizeColumns">False keeps the grid's own column sizing.</param>
        public void ApplyStyles(ref DataGridView dgv, Theme theme, bool autoSizeColumns = true)
        {
            DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();

            if (autoSizeColumns)
            {
                dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            }
            dgv.BackgroundColor = theme.BackColor;
            dgv.BorderStyle = BorderStyle.None;
            dgv.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;

            // Create and apply the new column header style
            columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeaderStyle.BackColor = theme.BackColor;
            // The header font is derived from the grid's current font, so a grid font set before
            // this call carries over to the headers, made bold.
            columnHeaderStyle.Font = new Font(dgv.Font, FontStyle.Bold);
            columnHeaderStyle.ForeColor = theme.ForeColor;
            // Header selection colours equal the normal ones so that headers never appear
            // highlighted.
            columnHeaderStyle.SelectionBackColor = theme.BackColor;
            columnHeaderStyle.SelectionForeColor = theme.ForeColor;
            columnHeaderStyle.WrapMode = DataGridViewTriState.True;
            dgv.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
            dgv.ColumnHeadersHeight = 30 | 0; // Change the ColumnHeader height
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing; // Disable resizing because when enabled, it changes when resizing starts

            // Create and apply the new default cell style
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = theme.BackColor;
            defaultCellStyle.Font = dgv.Font;
            defaultCellStyle.ForeColor = theme.ForeColor;
            defaultCellStyle.SelectionBackColor = theme.SelectedBackColor;
            defaultCellStyle.SelectionForeColor = theme.SelectedForeColor;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;


            dgv.DefaultCellStyle = defaultCellStyle;


            // Add a horizontal line to separate the rows
            dgv.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            // Leaving only the bottom header border draws a single line under the headers,
            // matching the horizontal row separators.
            dgv.AdvancedColumnHeadersBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
            dgv.AdvancedColumnHeadersBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;
            dgv.AdvancedColumnHeadersBorderStyle.Top = DataGridViewAdvancedCellBorderStyle.None;
            dgv.AdvancedColumnHeadersBorderStyle.Bottom = DataGridViewAdvancedCellBorderStyle.Single;

            // EnableHeadersVisualStyles must be false for the header BackColor and ForeColor set
            // above to show; while visual styles are on, the system theme draws the headers.
            dgv.EnableHeadersVisualStyles = false;
            dgv.GridColor = theme.BorderColor; // Change the horizontal lines to a more visible color


            dgv.Margin = new Padding(0);
            // Remove the first empty column
            dgv.RowHeadersVisible = false;

            // Make row higher
            dgv.RowTemplate.Height = 30 | 0;

            // Header padding is zeroed here while row cells get 2 pixels on each side, so cell
            // text sits slightly inset from the separator lines.
            dgv.ColumnHeadersDefaultCellStyle.Padding = new Padding(0, 0, 0, 0);
            dgv.RowsDefaultCellStyle.Padding = new Padding(2, 2, 2, 2);
        }
    }
}
