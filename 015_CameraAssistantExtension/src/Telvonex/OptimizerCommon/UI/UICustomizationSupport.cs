/*
 * Theme hint values, and an interface for views that can apply a Theme.
 */
using System.Windows;

namespace Telvonex.OptimizerCommon.UI
{
    internal enum ThemeHint
    {
        None,
        Light,
        Dark
    }

    internal interface ISupportTheme
    {
        void ApplyTheme(Theme theme);
    }
}
