using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// The library's themed dictionaries that every plug-in registers with
    /// <see cref="ThemeHandler"/> before it builds its WPF screens.
    /// </summary>
    public static class GlobalThemeResources
    {
        public static IReadOnlyList<ThemedResource> List { get; } = new List<ThemedResource>
        {
            new ThemedResource(OptimizerAssembly.OptimizerCommon, "src/UI/Wpf/Theme/Dark.xaml", "src/UI/Wpf/Theme/Light.xaml")
        };
    }
}
