using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using PdfSharp.Fonts;

namespace Telvonex.Reporting.Reports
{
    /// <summary>
    /// Finds a font for PDFsharp among the system's fonts with fontconfig (fc-match), which gives
    /// the nearest installed font, e.g. DejaVu Sans for Verdana. Used where PDFsharp has no font
    /// lookup of its own (not Windows).
    /// </summary>
    [Localizable(false)]
    internal class SystemFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string pattern = familyName + (isBold ? ":bold" : string.Empty) + (isItalic ? ":italic" : string.Empty);
            var start = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + pattern.Replace("\"", string.Empty) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(start))
            {
                string file = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit();
                return File.Exists(file) ? new FontResolverInfo(file) : null;
            }
        }

        /// <summary>
        /// The face name is the font file's path.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
