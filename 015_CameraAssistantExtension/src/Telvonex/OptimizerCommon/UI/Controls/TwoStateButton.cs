/*
 * A two-segment toggle built on designer panels, each with rounded corner pictures, a label and an
 * optional icon. The constructor loads one corner image, makes four flipped copies and wires click
 * and hover handlers on every child control, so a click anywhere in a segment selects it.
 * Selection and colors live in fields whose setters all call UpdateUi, which recomputes segment,
 * corner, icon and text colors. SelectionChanged is raised only when a click changes the
 * selection, not by the LeftSelected setter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Client;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util;

namespace Telvonex.OptimizerCommon.UI.Controls
{
	/// <summary>
	/// A Milestone-styled dual-toggle composite component that supports text and optional icons for both states.
	/// </summary>
	public partial class TwoStateButton : UserControl
	{
		// local refcount to original (but scaled) corner image, will be used to create rotated copies
		private Image cornerImage = null;


		// internal state
		private bool leftSelected = true;
		// configurable colors
		private Color colorLeft = DraraDex.Blue4;
		private Color colorRight = DraraDex.Red;
		private Color colorOff = DraraDex.Grey3;
		private Color colorHover = DraraDex.Grey4;
		private Color textColor = DraraDex.Grey7;
		private Color selectedTextColor = Color.White;


		[System.ComponentModel.Localizable(false)]
		public TwoStateButton()
		{
			// init controls
			InitializeComponent();
			// If this returns null, RotateCorner clears the pictures and UpdateUi skips recoloring
			// the corners.
			cornerImage = new OptimizerCommonResource("UI.Controls.Icons").GetImage("RoundedCorner");
			// One source image serves all four corners: unchanged for upper left, mirrored
			// vertically for lower left, mirrored horizontally for upper right, and rotated 180
			// degrees for lower right.
			RotateCorner(cornerLeftUpper, RotateFlipType.RotateNoneFlipNone);
			RotateCorner(cornerLeftLower, RotateFlipType.Rotate180FlipX);
			RotateCorner(cornerRightUpper, RotateFlipType.RotateNoneFlipX);
			RotateCorner(cornerRightLower, RotateFlipType.Rotate180FlipNone);
			
			// event handling
			AddListeners(ButtonLeft, true);
			// Each nested control raises its own mouse events, so every part of a segment gets
			// handlers, not just the outer panel.
			AddListeners(ButtonRight, false);
			AddListeners(contentLeft, true);
			AddListeners(contentRight, false);
			AddListeners(textLeft, true);
			AddListeners(textRight, false);
			AddListeners(iconLeft, true);
			AddListeners(iconRight, false);
			AddListeners(iconContainerLeft, true);
			AddListeners(iconContainerRight, false);
			
			UpdateUi();
		}

		/// <summary>
		/// Signals a change in button selection state.
		/// </summary>
		public event EventHandler SelectionChanged;

		public bool LeftSelected
		{
			get { return leftSelected; }
			// Repaints colors but does not raise SelectionChanged.
			set {
				leftSelected = value;
				UpdateUi();
			}
		}

		public Image IconLeft
		{
			get {
				return iconLeft.Image;
			}
			set {
				if (value != null) {
					iconLeft.Image = value;
				}
				iconContainerLeft.Visible = value != null;
				UpdateUi();
			}
		}

		public Image IconRight
		{
			get {
				return iconRight.Image;
			}
			set {
				if (value != null) {
					iconRight.Image = value;
				}
				iconContainerRight.Visible = value != null;
				UpdateUi();
			}
		}

		/// <summary>
		/// Applies to both labels; the getter reports the left label's font.
		/// </summary>
		public override Font Font
		{
			get {
				return textLeft.Font;
			}
			set {
				textLeft.Font = value;
				textRight.Font = value;
			}
		}

		public string TextLeft
		{
			get {
				return textLeft.Text;
			}
			set {
				textLeft.Text = value;
			}
		}

		public string TextRight
		{
			get {
				return textRight.Text;
			}
			set {
				textRight.Text = value;
			}
		}
		
		public Color ColorLeft
		{
			get { return colorLeft; }
			set {
				colorLeft = value;
				UpdateUi();
			}
		}

		public Color ColorRight
		{
			get { return colorRight; }
			set {
				colorRight = value;
				UpdateUi();
			}
		}

		public Color ColorOff
		{
			get { return colorOff; }
			set {
				colorOff = value;
				UpdateUi();
			}
		}

		public Color ColorHover
		{
			get { return colorHover; }
			set {
				colorHover = value;
				UpdateUi();
			}
		}

		public Color TextColor
		{
			get { return textColor; }
			set {
				textColor = value;
				UpdateUi();
			}
		}

		public Color SelectedTextColor
		{
			get { return selectedTextColor; }
			set {
				selectedTextColor = value;
				UpdateUi();
			}
		}

		// simply overloaded to enable us to update the icon's colors
		public override Color BackColor
		{
			get { return base.BackColor; }
			set {
				base.BackColor = value;	
				UpdateUi();
			}
		}


		// see constructor and designer
		private void RotateCorner (PictureBox pb, RotateFlipType rotateFlipType)
		{
			// create individual copies since we need to rotate them differently
			if (cornerImage == null) {
				pb.Image = null;
			} else {
				var corner = (Image)cornerImage.Clone();
				corner.RotateFlip(rotateFlipType);
				pb.Image = corner;
			}
		}

		// events
		private void AddListeners (Control control, bool isLeft)
		{
			// Clicking the segment that is already selected does nothing. Otherwise the setter
			// repaints first, then the event fires.
			control.Click += (object o, EventArgs e) => {
				if (isLeft != LeftSelected)
				{
					LeftSelected = !LeftSelected;
                    SelectionChanged?.Invoke(this, EventArgs.Empty);
                }
			};
			// The hover color is only used for the segment that is not selected.
			control.MouseEnter += (object o, EventArgs e) => UpdateUi(isLeft, !isLeft);
			control.MouseLeave += (object o, EventArgs e) => UpdateUi();
		}

		// optional hover color to indicate which button will be clicked
		private void UpdateUi (bool hoverLeft = false, bool hoverRight = false)
		{
			try {
				// Example: left selected and pointer over the right segment gives ColorLeft on the
				// left and ColorHover on the right.
				var leftColor = LeftSelected ? ColorLeft : (hoverLeft ? ColorHover : ColorOff);
				var rightColor = !LeftSelected ? ColorRight : (hoverRight ? ColorHover : ColorOff);

				var leftTextColor = LeftSelected ? TextColor : SelectedTextColor;
				var rightTextColor = !LeftSelected ? TextColor : SelectedTextColor;
				
				// The corner pictures take the control's BackColor behind the corner image, which
				// is tinted to the segment color.
				cornerLeftLower.BackColor = BackColor;
				cornerLeftUpper.BackColor = BackColor;
				cornerRightLower.BackColor = BackColor;
				cornerRightUpper.BackColor = BackColor;
				tableLayoutPanel2.BackColor = BackColor;
				
				if (cornerImage != null) {
					// Each call tints the picture's current image rather than cornerImage.
					cornerLeftLower.Image = cornerLeftLower.Image.Colorize(leftColor);
					cornerLeftUpper.Image = cornerLeftUpper.Image.Colorize(leftColor);
					cornerRightLower.Image = cornerRightLower.Image.Colorize(rightColor);
					cornerRightUpper.Image = cornerRightUpper.Image.Colorize(rightColor);
				}
				
				if (IconLeft != null) {
					// Icons are tinted with the same crossed text colors as the labels below.
					iconLeft.Image = iconLeft.Image.Colorize(rightTextColor);
				}
				
				if (IconRight != null) {
					iconRight.Image = iconRight.Image.Colorize(leftTextColor);
				}
				
				iconContainerLeft.Visible = IconLeft != null;
				iconContainerRight.Visible = IconRight != null;
				ButtonLeft.BackColor = leftColor;
				ButtonRight.BackColor = rightColor;
                
				// Crossed on purpose: when left is selected, textLeft gets SelectedTextColor and
				// textRight gets TextColor, and the reverse when right is selected.
				textRight.ForeColor = leftTextColor;
				textLeft.ForeColor = rightTextColor;
			} catch (Exception e) {
				// A failure is reported and swallowed, so setters and mouse handlers don't throw,
				// but the colors may be only partly updated.
				Tracker.Instance.TrackException(e);
			}
		}
	}
}
