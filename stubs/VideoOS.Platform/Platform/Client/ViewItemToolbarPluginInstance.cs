// Stand-in for the VMS SDK (VideoOS.*): one view item's toolbar button (title, tooltip, icon, state). See the README.
using System.Drawing;

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemToolbarPluginInstance
    {
        public string Title { get; set; }
        public string Tooltip { get; set; }
        public Image Icon { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        public abstract void Init(Item viewItemInstance, Item window);
        public abstract void Activate();
        public abstract void Close();
    }
}
