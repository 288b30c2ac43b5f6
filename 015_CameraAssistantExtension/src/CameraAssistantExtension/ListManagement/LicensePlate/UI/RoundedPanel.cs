/*
 * Paints a panel whose fill and border follow a path with optional quarter-circle corners and
 * optional edges. OnPaint calls CreatePath twice: once with every edge, for the fill, and once
 * without the edges whose Border flag is off, for the outline. CreatePath takes each straight
 * edge's end points from GetStartStopPoints, which shortens an edge where a corner arc takes over
 * and insets it by half the line width. The colour setters, resizes and dock changes repaint at
 * once, while changes to the corner, border, radius or width properties show on the next repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CameraAssistantExtension.ListManagement.LicensePlate.UI {
    /// <summary>
    /// Creates a panel with options for including rounded corners at top right, bottom right, top left, and bottom left.
    /// Additionally, there is an option to control the radius of the corners and to fill the panel with a color.
    /// </summary>
    class RoundedPanel : Panel {
        public RoundedPanel() {
            CornerRadius = 10;
        }

        public bool RoundedTopLeft { get; set; } = true;
        public bool RoundedTopRight { get; set; } = true;
        public bool RoundedBottomLeft { get; set; } = true;
        public bool RoundedBottomRight { get; set; } = true;
        public bool BorderLeft { get; set; } = true;
        public bool BorderRight { get; set; } = true;
        public bool BorderTop { get; set; } = true;
        public bool BorderBottom { get; set; } = true;
        public int LineWidth { get; set; } = 1;
        public int CornerRadius { get; set; }

        private Color fillColor = Color.White;
        public Color FillColor {
            get => fillColor;
            set {
                fillColor = value;
                this.Refresh();
            }
        }

        private Color borderColor = Color.Gray;
        public Color BorderColor {
            get => borderColor;
            set {
                borderColor = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Half the line width, rounded down here for the top and left inset and rounded up in
        /// OffsetStop for the bottom and right inset. LineWidth 1 gives 0 and 1, and LineWidth 3
        /// gives 1 and 2.
        /// </summary>
        private int OffsetStart {
            get => (int)Math.Floor(LineWidth / 2d);
        }

        private int OffsetStop {
            get => (int)Math.Ceiling(LineWidth / 2d);
        }

        protected override void OnDockChanged(EventArgs e) {
            base.OnDockChanged(e);
            this.Refresh();
        }

        protected override void OnResize(EventArgs eventargs) {
            base.OnResize(eventargs);
            this.Refresh();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            var fillPath = CreatePath(true);
            using (var backgroundBrush = new SolidBrush(FillColor)) {
                e.Graphics.FillPath(backgroundBrush, fillPath);
            }

            if (LineWidth > 0) {
                // Stroking the fill path in the fill colour widens the filled shape by half a line
                // width, so sides without a border reach as far out as bordered ones.
                using (var bgPen = new Pen(FillColor, LineWidth)) {
                    e.Graphics.DrawPath(bgPen, fillPath);
                }

                var borderPath = CreatePath(false);
                using (var borderPen = new Pen(BorderColor, LineWidth)) {
                    e.Graphics.DrawPath(borderPen, borderPath);
                }
            }
        }

        /// <summary>
        /// Returns one edge's end points. With CornerRadius 10, LineWidth 1 and Width 100, a top
        /// edge with both corners rounded runs from (9, 0) to (89, 0), and without corners it runs
        /// from 0 to 100. Top and left edges sit at OffsetStart, and bottom and right edges sit at
        /// Height or Width minus OffsetStop.
        /// </summary>
        private Tuple<Point, Point> GetStartStopPoints(bool hasStartCorner, bool hasStopCorner, bool isHorizontal, bool isStart) {
            var dimension = isHorizontal ? this.Width : this.Height;
            var edgeOffset = isStart ? OffsetStart : (isHorizontal ? this.Height : this.Width) - OffsetStop;
            var edgeStart = hasStartCorner ? CornerRadius + OffsetStart - 1 : 0;
            var edgeStop = hasStopCorner ? dimension - CornerRadius - 1 - OffsetStart : dimension;

            if (isHorizontal) {
                return new Tuple<Point, Point>(new Point(edgeStart, edgeOffset), new Point(edgeStop, edgeOffset));
            } else {
                return new Tuple<Point, Point>(new Point(edgeOffset, edgeStart), new Point(edgeOffset, edgeStop));
            }
        }

        /// <summary>
        /// Builds the outline clockwise from the top-left corner. The bottom and left edges are
        /// added from end to start, so each segment continues from where the previous one stopped.
        /// </summary>
        private GraphicsPath CreatePath(bool fill) {
            int arcSize = CornerRadius * 2;
            int arcQuadrantAngle = 90;

            var left = GetStartStopPoints(RoundedTopLeft, RoundedBottomLeft, false, true);
            var right = GetStartStopPoints(RoundedTopRight, RoundedBottomRight, false, false);
            var top = GetStartStopPoints(RoundedTopLeft, RoundedTopRight, true, true);
            var bottom = GetStartStopPoints(RoundedBottomLeft, RoundedBottomRight, true, false);

            var graphicsPath = new GraphicsPath();
            graphicsPath.StartFigure();
            if (RoundedTopLeft) {
                // Each arc sits in a square twice the radius wide. Angles count clockwise from the
                // positive x axis, so 180 starts the arc at the square's left side.
                graphicsPath.AddArc(OffsetStart - 1, OffsetStart - 1, arcSize, arcSize, 180, arcQuadrantAngle);
            }

            if (fill || BorderTop) {
                graphicsPath.AddLine(top.Item1, top.Item2);
            } else {
                // Starting a new figure where an edge is left out stops GraphicsPath from joining
                // the next arc to the previous point with a line.
                graphicsPath.StartFigure();
            }

            if (RoundedTopRight) {
                graphicsPath.AddArc(Width - arcSize - OffsetStop, OffsetStart - 1, arcSize, arcSize, 270, arcQuadrantAngle);
            }

            if (fill || BorderRight) {
                graphicsPath.AddLine(right.Item1, right.Item2);
            } else {
                graphicsPath.StartFigure();
            }

            if (RoundedBottomRight) {
                graphicsPath.AddArc(Width - arcSize - OffsetStop, Height - arcSize - OffsetStop, arcSize, arcSize, 0, arcQuadrantAngle);
            }

            if (fill || BorderBottom) {
                graphicsPath.AddLine(bottom.Item2, bottom.Item1);
            } else {
                graphicsPath.StartFigure();
            }

            if (RoundedBottomLeft) {
                graphicsPath.AddArc(OffsetStart - 1, Height - arcSize - OffsetStop, arcSize, arcSize, 90, arcQuadrantAngle);
            }

            if (fill || BorderLeft) {
                graphicsPath.AddLine(left.Item2, left.Item1);
            }

            return graphicsPath;
        }

        private void InitializeComponent() {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
