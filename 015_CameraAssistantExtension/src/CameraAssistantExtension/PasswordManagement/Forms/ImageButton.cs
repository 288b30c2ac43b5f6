/*
 * A bordered button built from an icon and a text label, whose colors and icon tint follow its
 * enabled state. The label and picture forward their enter, leave and click events through
 * ParentEvent to the containing ImageButton, so handlers on the button itself fire wherever the
 * pointer is. Colorize stores the chosen colors and applies them only while enabled.
 * OnEnabledChanged swaps in a grey scheme on disable and re-applies the stored colors on enable.
 * Image must be set before Colorize, because the tinted icon is made from it.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/*
 * Provides a custom user control for a button with an image and text.
 * Mouse events are passed through to the custom button control via the parent control
 */
namespace CameraAssistantExtension.PasswordManagement.Forms
{
    public class ImageButton : UserControl
    {
        private Color foreColor, backColor;
        private Label buttonLabel;
        private PictureBox buttonImage;
        private IContainer components = null;

        public ImageButton()
        {
            InitializeComponent();
            // The designer leaves the label disabled, and a disabled label raises no mouse events,
            // so it must be enabled here for the handlers below to fire.
            buttonLabel.Enabled = true;
            buttonLabel.MouseEnter += (object o, EventArgs e) => ParentEvent(o, e, "enter");
            buttonLabel.MouseLeave += (object o, EventArgs e) => ParentEvent(o, e, "leave");
            buttonLabel.Click += (object o, EventArgs e) => ParentEvent(o, e, "click");
            buttonImage.MouseEnter += (object o, EventArgs e) => ParentEvent(o, e, "enter");
            buttonImage.MouseLeave += (object o, EventArgs e) => ParentEvent(o, e, "leave");
            buttonImage.Click += (object o, EventArgs e) => ParentEvent(o, e, "click");
        }

        public ImageButton(Image image, string labelText)
            : this()
        {
            Image = image;
            Text = labelText;
        }

        /// <summary>
        /// Setting this alone does not change the shown icon; only Colorize or a change of Enabled
        /// makes a tinted copy of it.
        /// </summary>
        public Image Image { get; set; }

        /// <summary>
        /// Only the setter is overridden: it writes the label, while reading Text still returns the
        /// control's own text.
        /// </summary>
        public override string Text
        {
            set { buttonLabel.Text = value; }
        }

        /// <summary>
        /// Hides the inherited Font and changes only the label's font.
        /// </summary>
        public Font Font { set => buttonLabel.Font = value; }

        public void Colorize(Color foreColor, Color backColor)
        {
            // Stored even when disabled, so re-enabling restores these colors.
            this.foreColor = foreColor;
            this.backColor = backColor;
            if (Enabled)
            {
                ForeColor = foreColor;
                BackColor = backColor;
                buttonLabel.ForeColor = ForeColor;
                buttonLabel.BackColor = BackColor;
                buttonImage.Image = ImageManipulator.Colorize(Image, ForeColor);
            }
        }

        public void ImageButton_OnPaint(object sender, PaintEventArgs e)
        {
            try
            {
                if (Enabled)
                {
                    Graphics g = e.Graphics;
                    using (Pen p = new Pen(ForeColor))
                    g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
                }
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            try
            {
                if (!Enabled)
                {
                    // The greyed colors are not stored, so foreColor and backColor survive for the
                    // next enable.
                    ForeColor = Color.Black;
                    BackColor = Color.LightGray;
                    buttonLabel.ForeColor = Color.Black;
                    buttonLabel.BackColor = Color.LightGray;
                    buttonImage.Image = ImageManipulator.Colorize(Image, Color.Black);
                }
                else
                {
                    Colorize(foreColor, backColor);
                }
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc);
            }
        }
        #region Events

        private void ParentEvent(object sender, EventArgs e, string eventType)
        {
            try
            {
                // Events are dropped while disabled, so clicks on the greyed button do nothing.
                if (Enabled)
                {
                    // Relies on the sender sitting directly inside an ImageButton, as the label
                    // and picture do; any other parent fails the cast and is tracked as an
                    // exception.
                    ImageButton parent = (ImageButton)(((Control)sender).Parent);
                    switch (eventType)
                    {
                        case "enter":
                            parent.OnMouseEnter(e);
                            break;
                        case "leave":
                            parent.OnMouseLeave(e);
                            break;
                        case "click":
                            parent.OnClick(e);
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                Tracker.Instance.TrackException(exc);
            }
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            buttonLabel = new Label();
            buttonImage = new PictureBox();
            ((ISupportInitialize)buttonImage).BeginInit();
            SuspendLayout();

            buttonLabel.BackColor = Color.White;
            buttonLabel.Enabled = false;
            buttonLabel.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            buttonLabel.Location = new Point(32, 6);
            buttonLabel.Name = "buttonLabel";
            buttonLabel.Size = new Size(139, 23);
            buttonLabel.TabIndex = 3;
            buttonLabel.Text = "RESET PASSWORDS";
            buttonLabel.TextAlign = ContentAlignment.MiddleCenter;

            buttonImage.Location = new Point(10, 10);
            buttonImage.Name = "buttonImage";
            buttonImage.Size = new Size(16, 16);
            buttonImage.TabIndex = 2;
            buttonImage.TabStop = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(buttonLabel);
            Controls.Add(buttonImage);
            Name = "ImageButton";
            Size = new Size(174, 35);
            Paint += new PaintEventHandler(ImageButton_OnPaint);
            ((ISupportInitialize)buttonImage).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
