/*
 * Holds the current theme hint, raises ThemeChanged, and keeps a set of themed resources that are
 * registered and unregistered.
 */
using System;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    public interface IThemeHandler
    {
        event EventHandler ThemeChanged;

        ThemeHint Theme { get; }

        void RegisterThemedResource(ThemedResource resource);

        void UnregisterThemedResource(ThemedResource resource);
    }
}
