using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Telvonex.OptimizerCommon.UI.Util;

using VideoOS.Platform.Client;

using WinSize = System.Drawing.Size;

namespace Telvonex.OptimizerCommon.UI.Controls
{
	/// <summary>
	/// An accessible slider with Milestone circle-in-line appearance.
	/// </summary>
	internal class FlatSlider : Control
	{
		// geometric design definitions
		private const int ChannelThickness = 3;
		private const int ThumbRadius = 7;

		// internal state
		private bool isInverted;
		/// <summary>
		/// Value is a fraction from 0 to 1, not a value in caller units.
		/// </summary>
		private double value = 0.5;
		private bool isDragging = false;

		public FlatSlider ()
		{
			// preemptively avoid some visual glitching
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// Signals a change in Value and its cause.
		/// </summary>
		public event EventHandler ValueChanged;

		public double Value
		{
			get { return value; }
			set {
				var oldValue = this.value;
				// Out-of-range input is clamped, and ValueChanged fires only if the clamped value
				// differs; the repaint happens regardless.
				this.value = Math.Min(1, Math.Max(0, value));
				Invalidate();
				if (this.value != oldValue) {
					if (ValueChanged != null) {
						ValueChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Whether the thumb is currently being dragged. Remember knob behaviour can be implemented by using this along with the control's base properties.
		/// </summary>
		public bool IsDragging
		{
			get { return isDragging; }
		}

		/// <summary>
		/// In an inverted state, high values are designated left and low values are designated right.
		/// </summary>
		public bool IsInverted
		{
			get { return isInverted; }
			set {
				isInverted = value;
				Invalidate();
			}
		}

		#region Custom layout and event handling

		protected override void OnPaint (PaintEventArgs e)
		{
			var clientRectangle = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
			e.Graphics.FillRectangle(new SolidBrush(this.BackColor), clientRectangle);
			DrawChannel(e.Graphics, clientRectangle);
			DrawThumb(e.Graphics, clientRectangle);
		}

		protected override void OnGotFocus (EventArgs e)
		{
			// paint event is stupid and only happens on invalidation, so we must invalidate ourselves
			Invalidate();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus (EventArgs e)
		{
			// paint event is stupid and only happens on invalidation, so we must invalidate ourselves
			Invalidate();
			base.OnLostFocus(e);
		}

		// allow moving the thumb
		protected override void OnMouseDown (MouseEventArgs e)
		{
			if (Enabled) {
				Focus();

				// if the press falls outsite the thumb's clickable region, we snap it to the mouse location. However, if the press does fall within the thumb's region, we leave it where it is to allow fine-moving of it.
				if (!GetThumbRect(ClientRectangle).Contains(e.Location)) {
					Value = CalculateValueFromMousePos(e.Location);
				}

				// Dragging starts even when the press lands on the thumb; the first move then
				// recomputes the value from the cursor.
				isDragging = true;
				Invalidate();
			}
			base.OnMouseDown(e);
		}

		// allow moving the thumb
		protected override void OnMouseMove (MouseEventArgs e)
		{
			if (isDragging) {
				Value = CalculateValueFromMousePos(e.Location);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp (MouseEventArgs e)
		{
			if (isDragging) {
				// Cleared before the final value is set, so ValueChanged handlers on release
				// already see IsDragging as false.
				isDragging = false;
				Value = CalculateValueFromMousePos(e.Location);
				Invalidate();
			}
			base.OnMouseUp(e);
		}

		#endregion

		#region Painting

		/// <summary>
		/// Paint the thumb with a different appearance when focused and change its color when dragging.
		/// </summary>
		private void DrawThumb (Graphics g, Rectangle rectangle)
		{
			var brush = new SolidBrush(Color.White);
			var pen = new Pen(DraraDex.Grey4);
			
			if (!Enabled) {
				pen.Color = DraraDex.Grey3;
			} else if (isDragging) {
				brush.Color = DraraDex.Grey2;
				pen.Color = DraraDex.Grey6;
			} 
			
			// The focus outline overrides both the disabled and the dragging outline colour.
			if (Focused) {
				pen.Color = DraraDex.Blue4;
			}

			var thumbRect = GetThumbRect(rectangle);
			g.FillEllipse(brush, thumbRect);
			g.DrawEllipse(pen, thumbRect);
		}

		/// <summary>
		/// Paint the control with the colors being dependent on the enabled state. 
		/// </summary>
		private void DrawChannel (Graphics g, Rectangle rectangle)
		{
			var backBrush = new SolidBrush(DraraDex.Grey5);
			var fillBrush = new SolidBrush(DraraDex.Blue4);
			
			if (!Enabled) {
				backBrush.Color = DraraDex.Grey3;
				fillBrush.Color = DraraDex.Grey4;
			}

			// channel rectangle positioned in the center with ChannelThickness
			RectangleF backRect = rectangle;
			// A negative inflate shrinks the height to ChannelThickness around the centre;
			// Math.Min keeps a control thinner than that from being grown. Example: height 20
			// gives (3 - 20) / 2 = -8.5 per side, leaving 3.
			backRect.Inflate(0, Math.Min(0, (ChannelThickness - backRect.Height) / 2));

			// fill rectangle with same height but potentially adjusted width
			RectangleF fillRect = backRect;
			var factor = isInverted ? 1 - Value : Value;
			// The fill stays anchored left and covers the share up to the thumb. Example: width
			// 200, Value 0.25 inverted gives factor 0.75 and a 150 px fill.
			fillRect.Width -= (float)(1 - factor) * backRect.Width;
			
			g.FillRectangle(backBrush, backRect);
			g.FillRectangle(fillBrush, fillRect);
		}

		#endregion

		#region Helpers

		// negate input (output) as appropriate
		private double CalculateValueFromMousePos (Point mouseLocation)
		{
			// Maps X onto the thumb centre's travel, inset by ThumbRadius on both sides; the
			// result is not clamped here, the Value setter does that. Example: width 114 maps X 7
			// to 0 and X 107 to 1.
			double fraction = (double)(mouseLocation.X - ThumbRadius) / (ClientRectangle.Width - 2*ThumbRadius);
			return isInverted ? 1 - fraction : fraction;
		}

		// again transformation protocol for input/output invariance
		private Rectangle GetThumbRect (Rectangle rectangle)
		{
			var factor = isInverted ? 1 - Value : Value;
			// The extra -1 keeps the ellipse outline, which reaches one pixel past the rectangle,
			// inside the last column. Example: width 114 moves the centre from 7 to 106.
			var center = new Point(rectangle.Left + ThumbRadius + (int)(factor*(rectangle.Width - 2*ThumbRadius - 1)), rectangle.Top + rectangle.Height/2);
			return new Rectangle(center.X - ThumbRadius, center.Y - ThumbRadius, 2*ThumbRadius, 2*ThumbRadius);
		}

		#endregion
	}
}
