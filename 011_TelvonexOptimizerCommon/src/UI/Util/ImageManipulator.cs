using System;
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// Recolours icons. Both methods return a new bitmap and leave the given image as it is; the
    /// alpha of every pixel is kept, so the shape of an icon stays while its colour changes.
    /// </summary>
    public static class ImageManipulator
    {
        /// <summary>
        /// Every pixel takes the colour's red, green and blue; its alpha is scaled by the colour's
        /// alpha. Colouring a result again with another colour gives the same as colouring the
        /// original with it.
        /// </summary>
        public static Image Colorize(this Image image, Color color)
        {
            if (image == null)
            {
                return null;
            }

            var source = new Bitmap(image);
            var result = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    var alpha = source.GetPixel(x, y).A * color.A / 255;
                    result.SetPixel(x, y, Color.FromArgb(alpha, color.R, color.G, color.B));
                }
            }
            source.Dispose();
            return result;
        }

        /// <summary>
        /// Multiplies red, green and blue by the factor (above 1 is brighter, below 1 darker),
        /// each clamped to 0..255.
        /// </summary>
        public static Image AdjustBrightness(this Image image, double factor)
        {
            if (image == null)
            {
                return null;
            }

            var source = new Bitmap(image);
            var result = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; y++)
            {
                for (int x = 0; x < source.Width; x++)
                {
                    var pixel = source.GetPixel(x, y);
                    result.SetPixel(x, y, Color.FromArgb(pixel.A, Scale(pixel.R, factor), Scale(pixel.G, factor), Scale(pixel.B, factor)));
                }
            }
            source.Dispose();
            return result;
        }

        private static int Scale(byte value, double factor)
        {
            return (int)Math.Max(0, Math.Min(255, Math.Round(value * factor)));
        }
    }
}
