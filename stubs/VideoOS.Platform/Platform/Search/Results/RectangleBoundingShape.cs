// Stand-in for the VMS SDK (VideoOS.*): a box drawn over a result's video. See the README.
namespace VideoOS.Platform.Search.Results
{
    public class RectangleBoundingShape : BoundingShape
    {
    }
}
