using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// Context menu used as an information popup; <see cref="InfoPopupService"/> opens it on left
    /// click.
    /// </summary>
    public class InfoPopup : ContextMenu
    {
    }
}
