/*
 * Straight-line distance between two image points; e.g. (0,0) to (0.3,0.4) gives 0.5.
 */
using System;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public static class VideoObjectHelper
    {
        public static double CalculateDistance(Point a, Point b)
        {
            return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
        }
    }
}
