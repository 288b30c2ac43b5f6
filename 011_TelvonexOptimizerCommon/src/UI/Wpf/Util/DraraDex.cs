using System.Windows.Media;

namespace Telvonex.OptimizerCommon.UI.Wpf.Util
{
    /// <summary>
    /// The shared palette (<see cref="UI.Util.DraraDex"/>) as WPF colours, for XAML and WPF code.
    /// </summary>
    public static class DraraDex
    {
        public static readonly Color Blue4 = ToWpf(UI.Util.DraraDex.Blue4);
        public static readonly Color Grey4 = ToWpf(UI.Util.DraraDex.Grey4);

        private static Color ToWpf(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
