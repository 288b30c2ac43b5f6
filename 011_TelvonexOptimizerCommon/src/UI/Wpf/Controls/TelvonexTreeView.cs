using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// The product's tree view, with the default tree view style.
    /// </summary>
    public class TelvonexTreeView : TreeView
    {
    }
}
