/*
 * Shows one parameter as a clickable row with an icon and a name, and tints the row on hover and
 * when selected. Clicks on the panel, the label or the icon all raise Selected, but a click does
 * not change IsSelected itself. Setting IsSelected reapplies the whole style: the background, the
 * icon colour and the label colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    internal partial class ParameterListItemControl : UserControl
    {
        private bool isSelected;

        public ParameterListItemControl(ParameterListItem item, Image image)
        {
            InitializeComponent();
            // The control keeps its own copy of the image, so the caller's Image object is never
            // the one passed to Colorize.
            icon.Image = (Image)image.Clone();
            Item = item;
            nameLabel.Text = item.DisplayName;
            // Mouse events on child controls do not reach the UserControl, so each child gets the
            // hover and click handlers.
            AddHandlers(tableLayoutPanel1);
            AddHandlers(nameLabel);
            AddHandlers(icon);
            ApplyStyle();
        }

        public event EventHandler Selected;

        public ParameterListItem Item { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The style is reapplied on every set, even when the value does not change.
                isSelected = value;
                ApplyStyle();
            }
        }

        private void AddHandlers(Control control)
        {
            control.MouseEnter += (object o, EventArgs e) => { ApplyBackground(true); };
            control.MouseLeave += (object o, EventArgs e) => { ApplyBackground(false); };
            control.Click += SelectItem;
        }

        private void SelectItem(object sender, EventArgs e)
        {
            try
            {
                Selected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ApplyBackground(bool hover)
        {
            try
            {
                // Selection wins over hover: hovering a selected row keeps Blue4, and leaving any
                // unselected row returns it to white.
                BackColor = IsSelected ? DraraDex.Blue4 : hover ? DraraDex.Grey3 : Color.White;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ApplyStyle()
        {
            ApplyBackground(false);
            var color = IsSelected ? Color.White : DraraDex.Grey7;
            // Colorize is given the current icon image, so each call recolours the previous call's
            // output.
            icon.Image = ImageManipulator.Colorize(icon.Image, color);
            nameLabel.ForeColor = IsSelected ? Color.White : DraraDex.Grey9;
        }
    }
}
