namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// Selects how the tree view highlights the selected item.
    /// </summary>
    public enum TelvonexTreeViewVariants
    {
        /// <summary>
        /// When <see cref="TelvonexTreeView"/> is in <see cref="Folder"/> variant it will render
        /// with regular highlight/background for any selected item.
        /// </summary>
        Folder,

        /// <summary>
        /// When <see cref="TelvonexTreeView"/> is in <see cref="Tab"/> variant it will render with
        /// blue text and underline bar for any selected item.
        /// </summary>
        Tab
    }
}
