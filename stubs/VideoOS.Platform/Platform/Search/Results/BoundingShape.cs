// Stand-in for the VMS SDK (VideoOS.*): the base of a shape drawn over a result's video (image units 0 to 1). See the README.
namespace VideoOS.Platform.Search.Results
{
    public abstract class BoundingShape
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>The line colour (a WPF Color); held as object so that the type loads where WPF is missing (Mono).</summary>
        public object LineColor { get; set; }

        /// <summary>The fill colour (a WPF Color, or null for none); held as object like LineColor.</summary>
        public object FillColor { get; set; }
    }
}
