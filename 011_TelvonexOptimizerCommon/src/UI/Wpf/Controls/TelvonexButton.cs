using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// The product's button. It keeps the default button style: the library ships no theme
    /// dictionary of its own.
    /// </summary>
    public class TelvonexButton : Button
    {
    }
}
