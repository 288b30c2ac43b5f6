/*
 * Converts invariant-culture number text to double and scales sizes between screen pixels and
 * 96-per-inch WPF units, using the desktop's current DPI; both size methods return a rounded
 * integer System.Drawing.Size.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Drawing;
using System.Globalization;

namespace PelreTro.Utility
{
    public static class Converter
    {
        public static double StringToDouble(string str)
        {
            try
            {
                // Only a leading sign and a decimal point are allowed, and the separator is always
                // '.'. So "-1.5" gives -1.5, while "1,000", "1e3" or text with surrounding spaces
                // throw, after the input is logged.
                return double.Parse(str, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            }
            catch (Exception ex)
            {
                Log.Error("Could not parse string to double:" + str);
                throw ex;
            }
        }
        public static Size PixelsToWpfUnits(double width, double height)
        {
            Size wpfSize = new Size();

            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // At 144 DPI a 300-pixel width becomes 300 * 96 / 144 = 200 units, and
                // WpfUnitsToPixels turns 200 back into 300.
                wpfSize.Width = (int)Math.Round(width * 96 / graphics.DpiX);
                wpfSize.Height = (int)Math.Round(height * 96 / graphics.DpiY);
            }
            return wpfSize;
        }

        public static Size WpfUnitsToPixels(double width, double height)
        {
            Size wpfSize = new Size();

            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                wpfSize.Width = (int)Math.Round(graphics.DpiX / 96 * width);
                wpfSize.Height = (int)Math.Round(graphics.DpiY / 96 * height);
            }
            return wpfSize;
        }

    }
}
