using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// Draws context menus in the colours of the Smart Client's theme.
    /// </summary>
    public class ThemeToolStripRenderer : ToolStripProfessionalRenderer
    {
        private ThemeToolStripRenderer(ThemeColorTable colors) : base(colors)
        {
        }

        public static ToolStripRenderer Create()
        {
            return new ThemeToolStripRenderer(new ThemeColorTable());
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = e.Item.Enabled ? ClientControl.Instance.Theme.TextColor : ClientControl.Instance.Theme.BorderColor;
            base.OnRenderItemText(e);
        }

        private class ThemeColorTable : ProfessionalColorTable
        {
            public override System.Drawing.Color ToolStripDropDownBackground => ClientControl.Instance.Theme.BackgroundColor;
            public override System.Drawing.Color MenuBorder => ClientControl.Instance.Theme.BorderColor;
            public override System.Drawing.Color MenuItemBorder => ClientControl.Instance.Theme.BorderColor;
            public override System.Drawing.Color MenuItemSelected => ClientControl.Instance.Theme.GradientStartColor;
            public override System.Drawing.Color ImageMarginGradientBegin => ClientControl.Instance.Theme.BackgroundColor;
            public override System.Drawing.Color ImageMarginGradientMiddle => ClientControl.Instance.Theme.BackgroundColor;
            public override System.Drawing.Color ImageMarginGradientEnd => ClientControl.Instance.Theme.BackgroundColor;
            public override System.Drawing.Color SeparatorDark => ClientControl.Instance.Theme.BorderColor;
        }
    }
}
