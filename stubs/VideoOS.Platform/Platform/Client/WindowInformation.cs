// Stand-in for the VMS SDK (VideoOS.*): the Smart Client window and view a view item is shown in. See the README.
namespace VideoOS.Platform.Client
{
    public class WindowInformation
    {
        public Item Window { get; set; }
        public ViewAndLayoutItem ViewAndLayoutItem { get; set; }
    }
}
