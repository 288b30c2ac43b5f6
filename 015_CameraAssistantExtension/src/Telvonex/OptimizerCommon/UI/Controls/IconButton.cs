/*
 * A button that paints itself: it fills its bounds with BackColor and draws its Image unscaled and
 * centered, recolored to match the press and hover state. The mouse overrides only flip the isDown
 * and isHover flags and invalidate, so the next OnPaint picks the matching icon through GetIcon.
 * BackColor is pulled back to the theme background whenever it changes, the parent changes or the
 * parent's back color changes.
 */
using System.Drawing;
using System.Windows.Forms;

using Telvonex.OptimizerCommon.UI.Util;

using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.OptimizerCommon.UI.Controls
{
	/// <summary>
	/// A Milestone-styled button supporting an icon as opposed to a text label.
	/// </summary>
	internal class IconButton : Button
	{
		/// <summary>
		/// Set by mouse down and up, and by enter and leave; read only by GetIcon.
		/// </summary>
		private bool isDown = false;
		private bool isHover = false;
		
		protected override void OnMouseDown (MouseEventArgs mevent)
		{
			isDown = true;
			base.OnMouseDown(mevent);
			Invalidate();
		}

		protected override void OnMouseEnter (System.EventArgs e)
		{
			isHover = true;
			base.OnMouseEnter(e);
			Invalidate();
		}

		protected override void OnMouseLeave (System.EventArgs e)
		{
			isHover = false;
			base.OnMouseLeave(e);
			Invalidate();
		}

		protected override void OnMouseUp (MouseEventArgs mevent)
		{
			isDown = false;
			base.OnMouseUp(mevent);
			Invalidate();
		}
		
		protected override void OnParentBackColorChanged (System.EventArgs e)
		{
			if (this.Parent != null) {
				this.BackColor = ClientControl.Instance.Theme.BackgroundColor;
			}
			base.OnParentBackColorChanged(e);
		}

		protected override void OnBackColorChanged (System.EventArgs e)
		{
			base.OnBackColorChanged(e);
			// Whatever color a caller assigned is replaced after the base handler runs, so
			// BackColor ends up as the theme background.
			this.BackColor = ClientControl.Instance.Theme.BackgroundColor;
		}

		protected override void OnParentChanged (System.EventArgs e)
		{
			if (this.Parent != null) {
				this.BackColor = ClientControl.Instance.Theme.BackgroundColor;
			}
			base.OnParentChanged(e);
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			var solidBrush = new System.Drawing.SolidBrush(this.BackColor);
			var graphicsBounds = new Rectangle(0, 0, this.Bounds.Width, this.Bounds.Height);
			
			e.Graphics.FillRectangle(solidBrush, graphicsBounds);
			
			if (this.Image != null) {
				// Inflating by half the size difference centers the image: 32x32 bounds and a
				// 16x16 image give -8 on each side, so the result is (8,8,16,16).
				graphicsBounds.Inflate((this.Image.Width - this.Bounds.Width)/2, (this.Image.Height - this.Bounds.Height)/2);
				e.Graphics.DrawImageUnscaledAndClipped(GetIcon(), graphicsBounds);
			}
		}

		/// <summary>
		/// Pressed takes precedence over hover. Hover brightens the icon in the dark theme and
		/// darkens it in the light one; otherwise the icon is tinted Grey6. A fresh image is
		/// produced on every paint.
		/// </summary>
		private System.Drawing.Image GetIcon ()
		{
			// change icon color when down, hover
			if (isDown) {
				return this.Image.Colorize(DraraDex.Blue3);
			} else {
				if (isHover) {
					if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark) {
						return this.Image.AdjustBrightness(1.3);
					} else {
						return this.Image.AdjustBrightness(.7);
					}
				} else {
					return this.Image.Colorize(DraraDex.Grey6);
				}
			}
		}
	}
}
