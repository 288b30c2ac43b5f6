using System;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// A box in the image, in the same units as Point (0 to 1, top left origin).
    /// </summary>
    public class Rectangle
    {
        public Rectangle(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }

        public double Top { get; }

        public double Right { get; }

        public double Bottom { get; }

        public double Width => Right - Left;

        public double Height => Bottom - Top;

        public Point CenterOfGravity => new Point((Left + Right) / 2, (Top + Bottom) / 2);

        /// <summary>
        /// The box grown by the amount on every side, kept inside the image.
        /// </summary>
        public Rectangle Inflate(float amount)
        {
            return new Rectangle(Math.Max(0, Left - amount), Math.Max(0, Top - amount), Math.Min(1, Right + amount), Math.Min(1, Bottom + amount));
        }

        public bool IsPointInside(Point point)
        {
            return point.X >= Left && point.X <= Right && point.Y >= Top && point.Y <= Bottom;
        }
    }
}
