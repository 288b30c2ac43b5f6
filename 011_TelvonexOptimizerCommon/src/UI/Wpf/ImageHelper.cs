/*
 * Both image-source overloads route through ToBitmapImage. It encodes the image as PNG into a
 * memory stream and decodes that stream as a WPF bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telvonex.OptimizerCommon.UI.Wpf
{
    /// <summary>
    /// Turns WinForms images and icons into WPF image sources (frozen, so any thread may use them).
    /// </summary>
    public static class ImageHelper
    {
        public static BitmapImage ToBitmapImage(this Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole stream during EndInit, which lets the stream be disposed
                // when the using block ends just after.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        public static ImageSource ToImageSource(this Image image)
        {
            return image.ToBitmapImage();
        }

        public static ImageSource ToImageSource(this Icon icon)
        {
            using (var bitmap = icon.ToBitmap())
            {
                return bitmap.ToBitmapImage();
            }
        }
    }
}
