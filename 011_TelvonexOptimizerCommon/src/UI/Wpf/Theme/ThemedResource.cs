using System;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// A resource dictionary that comes in a dark and a light version, given as paths inside the
    /// named assembly (e.g. "SecureEntry/Common/UI/ResourceDictionaries/ErrorStateDrawingImagesDark.xaml").
    /// </summary>
    public class ThemedResource
    {
        public ThemedResource(OptimizerAssembly assembly, string darkThemePath, string lightThemePath)
        {
            Assembly = assembly;
            DarkThemePath = darkThemePath;
            LightThemePath = lightThemePath;
        }

        public OptimizerAssembly Assembly { get; }

        public string DarkThemePath { get; }

        public string LightThemePath { get; }

        /// <summary>
        /// The component URI of the version for the theme: the dark one for Dark, the light one for
        /// Light and None.
        /// </summary>
        public Uri GetSource(ThemeHint theme)
        {
            var path = theme == ThemeHint.Dark ? DarkThemePath : LightThemePath;
            return new Uri("/" + GetAssemblyName(Assembly) + ";component/" + path.TrimStart('/'), UriKind.Relative);
        }

        private static string GetAssemblyName(OptimizerAssembly assembly)
        {
            switch (assembly)
            {
                case OptimizerAssembly.CameraAssistant:
                    return "CameraAssistantExtension";
                default:
                    return "Telvonex.OptimizerCommon";
            }
        }
    }
}
