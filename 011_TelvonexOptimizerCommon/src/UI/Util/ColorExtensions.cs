namespace Telvonex.OptimizerCommon.UI.Util
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The same colour for WPF.
        /// </summary>
        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
