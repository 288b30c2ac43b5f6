// Stand-in for the VMS SDK (VideoOS.*): the Smart Client's current theme and its colours. See the README.
using System.Drawing;
using VideoOS.Platform.Client;

namespace VideoOS.Platform.UI
{
    public class Theme
    {
        public ThemeType ThemeType { get; set; } = ThemeType.Dark;

        public Color BackgroundColor => ThemeType == ThemeType.Dark ? Color.FromArgb(38, 38, 38) : Color.FromArgb(242, 242, 242);
        public Color TextColor => ThemeType == ThemeType.Dark ? Color.FromArgb(230, 230, 230) : Color.FromArgb(30, 30, 30);
        public Color BorderColor => ThemeType == ThemeType.Dark ? Color.FromArgb(80, 80, 80) : Color.FromArgb(190, 190, 190);
        public Color GradientStartColor => ThemeType == ThemeType.Dark ? Color.FromArgb(56, 56, 56) : Color.FromArgb(255, 255, 255);
    }
}
