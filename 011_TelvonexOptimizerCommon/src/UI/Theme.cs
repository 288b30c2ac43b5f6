using System.Drawing;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Colours handed to <see cref="ISupportTheme.ApplyTheme"/>. A new Theme holds the light
    /// colours and no hint; callers set the colours and hint of a dark theme themselves.
    /// </summary>
    public class Theme
    {
        public string Name { get; set; } = "Default";

        public Color BackColor { get; set; } = Color.White;

        public Color ForeColor { get; set; } = DraraDex.Grey9;

        public Color SelectedBackColor { get; set; } = DraraDex.Blue4;

        public Color SelectedForeColor { get; set; } = Color.White;

        public Color BorderColor { get; set; } = DraraDex.Grey4;

        public ThemeHint ThemeHint { get; set; } = ThemeHint.None;
    }
}
