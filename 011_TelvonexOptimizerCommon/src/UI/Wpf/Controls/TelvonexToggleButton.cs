using System.Windows.Controls.Primitives;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// The product's toggle button, with the default toggle button style.
    /// </summary>
    public class TelvonexToggleButton : ToggleButton
    {
    }
}
