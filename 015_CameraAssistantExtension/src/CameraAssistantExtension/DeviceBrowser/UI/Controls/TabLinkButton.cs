/*
 * A text link for TabLinkBar that shows its selected state with an underline bar and a bold label.
 * The theme given to ApplyTheme supplies the background and label color, and the IsSelected setter
 * rebuilds the label font each time it runs. Its width is fixed from the bold text width when it
 * gets a parent, and clicks on its child controls are re-raised as its own MouseClick.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    partial class TabLinkButton : UserControl, ISupportTheme
    {
        private Theme theme = new Theme();
        private bool isSelected = false;

        public TabLinkButton()
        {
            InitializeComponent();

            // Replaces the designer's gold underline with the palette yellow.
            underlinePanel.BackColor = DraraDex.Yellow4;
        }

        public string Label
        {
            get 
            { 
                return label.Text; 
            }
            set 
            {
                label.Text = value; 
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                if (isSelected)
                {
                    underlinePanel.Visible = true;
                    // The label color is the same in both states; selection shows only through the
                    // underline and the bold font.
                    label.ForeColor = theme.ForeColor;
                    label.Font = new Font(label.Font, FontStyle.Bold);
                }
                else
                {
                    underlinePanel.Visible = false;
                    label.ForeColor = theme.ForeColor;
                    label.Font = new Font(label.Font, FontStyle.Regular);
                }
            }
        }

        public void ApplyTheme(Theme theme)
        {
            this.theme = theme;

            this.BackColor = theme.BackColor;
            label.BackColor = theme.BackColor;
            // Reapplies the current state so the label color follows the new theme.
            IsSelected = isSelected;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            try
            {
                // Measures in bold so the width already fits the selected look and does not change
                // on selection; for example, 50 pixels of bold text with no padding gives a width
                // of 52.
                var size = CreateGraphics().MeasureString(label.Text, new Font(label.Font, FontStyle.Bold)).ToSize();
                Width = size.Width + Padding.Left + Padding.Right + 2;
                IsSelected = isSelected;
                base.OnParentChanged(e);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Passes the child's mouse arguments on unchanged, so TabLinkBar sees this button as
            // the sender.
            this.OnMouseClick(e);
        }
    }
}
