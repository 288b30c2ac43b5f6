namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// A point in the image, 0 to 1 from the left and from the top.
    /// </summary>
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
