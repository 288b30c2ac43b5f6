// Stand-in for the VMS SDK (VideoOS.*): an ellipse (a point of a trail) drawn over a result's video. See the README.
namespace VideoOS.Platform.Search.Results
{
    public class EllipseBoundingShape : BoundingShape
    {
    }
}
