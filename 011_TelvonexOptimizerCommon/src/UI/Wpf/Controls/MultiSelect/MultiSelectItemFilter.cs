/*
 * Predicate that decides whether an item matches the typed search text.
 */
namespace Telvonex.OptimizerCommon.UI.Wpf.Controls.MultiSelect
{
    public delegate bool MultiSelectItemFilter(object item, string searchText);
}
