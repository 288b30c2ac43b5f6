using System.Drawing;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using Xunit;

namespace Telvonex.Tests.Library
{
    /// <summary>
    /// Theming of icons and resource dictionaries: the recolouring every themed icon goes through
    /// and the choice of the dark or light dictionary.
    /// </summary>
    public class UiThemeTests
    {
        private static Bitmap TwoPixelIcon()
        {
            var bitmap = new Bitmap(2, 1);
            bitmap.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
            bitmap.SetPixel(1, 0, Color.FromArgb(0, 200, 200, 200));
            return bitmap;
        }

        [Fact]
        public void ColorizeKeepsTheShapeAndTakesTheColour()
        {
            var icon = TwoPixelIcon();

            var blue = (Bitmap)icon.Colorize(DraraDex.Blue4);
            var grey = (Bitmap)ImageManipulator.Colorize(blue, DraraDex.Grey7);

            Assert.Equal(DraraDex.Blue4.ToArgb(), blue.GetPixel(0, 0).ToArgb());
            Assert.Equal(0, blue.GetPixel(1, 0).A);
            // Recolouring a recoloured icon gives what colouring the original gives.
            Assert.Equal(DraraDex.Grey7.ToArgb(), grey.GetPixel(0, 0).ToArgb());
            Assert.Equal(0, grey.GetPixel(1, 0).A);
            // The original is left as it was.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), icon.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void AdjustBrightnessScalesAndClamps()
        {
            var icon = new Bitmap(1, 1);
            icon.SetPixel(0, 0, Color.FromArgb(255, 100, 200, 40));

            var brighter = ((Bitmap)icon.AdjustBrightness(1.3)).GetPixel(0, 0);
            var darker = ((Bitmap)ImageManipulator.AdjustBrightness(icon, 0.5)).GetPixel(0, 0);

            Assert.Equal(Color.FromArgb(255, 130, 255, 52).ToArgb(), brighter.ToArgb());
            Assert.Equal(Color.FromArgb(255, 50, 100, 20).ToArgb(), darker.ToArgb());
        }

        [Fact]
        public void ThemedResourcePicksTheDictionaryOfTheTheme()
        {
            var resource = new ThemedResource(OptimizerAssembly.CameraAssistant, "UI/Dark.xaml", "UI/Light.xaml");

            Assert.Equal("/CameraAssistantExtension;component/UI/Dark.xaml", resource.GetSource(ThemeHint.Dark).OriginalString);
            Assert.Equal("/CameraAssistantExtension;component/UI/Light.xaml", resource.GetSource(ThemeHint.Light).OriginalString);
            Assert.Equal("/CameraAssistantExtension;component/UI/Light.xaml", resource.GetSource(ThemeHint.None).OriginalString);
        }
    }
}
