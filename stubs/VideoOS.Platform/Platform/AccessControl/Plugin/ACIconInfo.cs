// Stand-in for the VMS SDK (VideoOS.*): an icon of the plug-in's own, by key. See the README.
using System.Drawing;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACIconInfo
    {
        public ACIconInfo(string key, Image icon)
        {
            Key = key;
            Icon = icon;
        }

        public string Key { get; }
        public Image Icon { get; }
    }
}
