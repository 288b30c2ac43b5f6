using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// The product's single-line text box, with the default text box style.
    /// </summary>
    public class TextInput : TextBox
    {
    }
}
