using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Telvonex.OptimizerCommon.UI.Util;

using VideoOS.Platform.Client;

using WinSize = System.Drawing.Size;

namespace Telvonex.OptimizerCommon.UI.Controls
{
	/// <summary>
	/// An indeterminate progress bar with synchronizable start and stop methods
	/// </summary>
	public class MarqueeBar : Control
	{
		/// <summary>
		/// Reference timer
		/// </summary>
		private Timer timer;
		/// <summary>
		/// The reference time stamp
		/// </summary>
		private System.DateTime startTime;
		/// <summary>
		/// The number of start calls not yet matched by a successful call to stop. See <see cref="Start"/> and <see cref="Stop(bool)"/>
		/// </summary>
		private int startCount;
		// revolutions per second denote the progress speed
		private double revPerSec = .5;

		/// <summary>
		/// Double buffering keeps the 10 ms repaints from flickering.
		/// </summary>
		public MarqueeBar ()
		{
			this.DoubleBuffered = true;
		}
	
		/// <summary>
		/// Every call restarts the sweep from the left edge and adds one to the count that a
		/// synchronized Stop waits on.
		/// </summary>
		public void Start ()
		{
			if (timer != null) {
				timer.Dispose();
			}
			timer = new Timer();
			timer.Interval = 10;
			timer.Tick += (s, a) => {
				this.Invalidate();
			};
			
			startTime = System.DateTime.Now;
			timer.Start();
			
			++startCount;
		}

		public void Stop (bool isSynchronized = false)
		{
			--startCount;
			// A synchronized stop only ends the animation once every Start has been matched; an
			// unsynchronized stop ends it at once and clears the count. Example: Start, Start,
			// Stop(true) keeps running; a second Stop(true) stops.
			if (!(isSynchronized && startCount > 0)) {
				startCount = 0;
				if (timer != null) {
					timer.Stop();
				}
				Invalidate();
			}
		}

		protected override void OnPaint (System.Windows.Forms.PaintEventArgs e)
		{
			var g = e.Graphics;

			g.FillRectangle(new SolidBrush(this.BackColor), e.ClipRectangle);

			// draw progress only when timer is running
			if (timer != null && timer.Enabled) {
				Rectangle r = e.ClipRectangle;
				r.Width /= 4;

				// calculate current progress from reference time stamp
				System.TimeSpan timeDelta = System.DateTime.Now - startTime;
				// Fraction of the current sweep; at 0.5 revolutions per second one sweep takes 2
				// s, so 3 s elapsed gives 1.5 % 1 = 0.5.
				double progress = (timeDelta.TotalSeconds * revPerSec) % 1;

				// calculate the marquee's leftmost position
				int progressPos = (int)(progress * (e.ClipRectangle.Width + 2 * r.Width)) - r.Width;
				r.Location = new Point(progressPos, 0);
				
				g.FillRectangle(new SolidBrush(this.ForeColor), r);
			}
			
			// when laying out in the designer, draw a border around the control's bounds
			if (this.DesignMode) {
				Rectangle b = e.ClipRectangle;
				b.Size -= new WinSize(1,1);
				g.DrawRectangle(new Pen(Color.LightGray), b);
			}
		}
	}
}
