/*
 * A clickable image-and-label control. A click on either child is raised as one ClickButton event,
 * and both children are recolored when the pointer enters or leaves either of them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;

namespace CameraAssistantExtension.OperatorControls.UI
{
    public partial class AddFeatureButton : UserControl
    {
        public AddFeatureButton()
        {
            InitializeComponent();
            // The sender passed on is the child that was clicked, not this AddFeatureButton.
            addImage.Click += (o, e) => ClickButton?.Invoke(o, e);
            addText.Click += (o, e) => ClickButton?.Invoke(o, e);
            addImage.MouseEnter += (o, e) => UpdateUi(true);
            addText.MouseEnter += (o, e) => UpdateUi(true);
            addImage.MouseLeave += (o, e) => UpdateUi(false);
            addText.MouseLeave += (o, e) => UpdateUi(false);
            // Starts in the non-hover tint, grey image and black text.
            UpdateUi(false);
        }

        public event EventHandler ClickButton;

        private void UpdateUi(bool hover)
        {
            try
            {
                var c = hover ? DraraDex.Blue4 : DraraDex.Grey7;
                // Colorize is passed the image currently shown, not the resource, so each change
                // starts from the previous tint.
                this.addImage.Image = ImageManipulator.Colorize(this.addImage.Image, c);
                this.addText.ForeColor = hover ? DraraDex.Blue4 : Color.Black;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
