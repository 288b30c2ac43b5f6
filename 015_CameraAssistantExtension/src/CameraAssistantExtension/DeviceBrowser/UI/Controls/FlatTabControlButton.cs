/*
 * A clickable tab made of an icon, a text label, a yellow bar and a border panel, whose colors
 * follow a selected or unselected state. Four color fields hold the palette for the two states;
 * the IsSelected setter copies the matching pair onto the control and its label and shows the bar
 * only when selected, and each color setter re-runs it so a change shows at once. A click on the
 * control or its label selects it and raises OnSelected only if it was not selected already,
 * leaving the owner to deselect the other tabs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
	partial class FlatTabControlButton : UserControl
    {
        /// <summary>
        /// Raised only by a click that changes the state from unselected to selected, never by
        /// setting IsSelected in code.
        /// </summary>
        public event EventHandler OnSelected;

        private bool isSelected = false;

        /// <summary>
        /// Defaults that stay in use until the owner sets the four colors through the properties
        /// below.
        /// </summary>
        private Color selectedBackColor = DraraDex.Grey3;
        private Color selectedForeColor = DraraDex.Grey9;
        private Color unselectedBackColor = Color.White;
        private Color unselectedForeColor = DraraDex.Grey4;

        public FlatTabControlButton()
        {
            InitializeComponent();

            // Replaces the designer's colors with palette colors.
            yellowBarPanel.BackColor = DraraDex.Yellow4;
            this.borderPanel.BackColor = DraraDex.Grey5;
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // The label draws the text; base.Text is kept as well because the width
                // measurement on parent change reads this.Text.
                label.Text = value;
            }
        }

        public Image Icon
        {
            get { return iconPictureBox.Image; }
            set
            {
                iconPictureBox.Image = value;
                // Shifts the label right by two pixels when there is an icon, X 27 instead of 25,
                // which also widens the width computed on parent change.
                if (iconPictureBox.Image != null)
                    label.Location = new Point(27, label.Location.Y);
                else
                    label.Location = new Point(25, label.Location.Y);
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
                // Colors are reapplied even when the value is unchanged, which the color setters
                // and the parent-change handler rely on.
                isSelected = value;
                if (isSelected)
                {
                    this.BackColor = selectedBackColor;
                    this.ForeColor = selectedForeColor;

                    label.BackColor = selectedBackColor;
                    label.ForeColor = selectedForeColor;

                    yellowBarPanel.Visible = true;
                }
                else
                {
                    this.BackColor = unselectedBackColor;
                    this.ForeColor = unselectedForeColor;

                    label.BackColor = unselectedBackColor;
                    label.ForeColor = unselectedForeColor;

                    yellowBarPanel.Visible = false;
                }
            }
        }

        public Color UnselectedBackColor
        {
            get { return unselectedBackColor; }
            set
            {
                unselectedBackColor = value;
                IsSelected = isSelected;
            }
        }

        public Color UnselectedForeColor
        {
            get { return unselectedForeColor; }
            set
            {
                unselectedForeColor = value;
                IsSelected = isSelected;
            }
        }

        public Color SelectedBackColor
        {
            get { return selectedBackColor; }
            set
            {
                selectedBackColor = value;
                IsSelected = isSelected;
            }
        }

        public Color SelectedForeColor
        {
            get { return selectedForeColor; }
            set
            {
                selectedForeColor = value;
                IsSelected = isSelected;
            }
        }

        private void PerformSelection()
        {
            // Clicking a tab that is already selected does nothing.
            if (!IsSelected)
            {
                IsSelected = true;
                if (OnSelected!= null)
                    OnSelected(this, EventArgs.Empty);
            }
        }

        private void FlatTabControlButton_ParentChanged(object sender, EventArgs e)
        {
            try
            {
                // Width is the text width plus the label's left offset on both sides; for example,
                // text 60 pixels wide with an icon (X 27) gives 60 + 54 = 114.
                var size = CreateGraphics().MeasureString(this.Text, label.Font).ToSize();
                this.Width = size.Width + 2 * label.Location.X;
                IsSelected = isSelected;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        /// <summary>
        /// A click on the label goes to the label rather than to this UserControl, so both click
        /// handlers call PerformSelection.
        /// </summary>
        private void Label_Click(object sender, EventArgs e)
        {
            try
            {
                PerformSelection();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void FlatTabControlButton_Click(object sender, EventArgs e)
        {
            try
            {
                PerformSelection();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }
    }
}
