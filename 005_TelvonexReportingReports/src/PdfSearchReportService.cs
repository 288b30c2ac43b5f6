/*
 * Renders a VideoSearchReport into a PDF with PDFsharp on a background task. The output has an
 * optional front page with title, subtitle and report fields, then one page per search item with
 * its first snapshot, title, camera, time, custom fields and an "n / total" footer. Layout passes
 * an XRect of remaining space from helper to helper: each drawing helper returns the rectangle
 * with its top moved down by the space it used, and AddSpace collapses it to zero height once
 * space runs out. Progress is reported after each item page, and the whole document is saved to
 * the caller's stream at the end.
 */
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Properties;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telvonex.Reporting.Reports
{
    public class PdfSearchReportService : ISearchReportService
    {
        /// <summary>
        /// Runs once before first use and installs SystemFontResolver only when not on Windows and
        /// only if no resolver is already set, so an existing one is kept.
        /// </summary>
        static PdfSearchReportService()
        {
            // PDFsharp finds no fonts of its own outside Windows.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
        }

        /// <summary>
        /// X is the left/right margin and Y the top/bottom margin in points; Inflate with negative
        /// values shrinks each side, so a page W points wide leaves W-100 for content.
        /// </summary>
        private readonly XVector margins = new XVector(50, 36);
        private XFont titleFont = new XFont("Verdana", 32, XFontStyleEx.Bold);
        private XFont subTitleFont = new XFont("Verdana", 20, XFontStyleEx.Bold);
        private XFont resultTitleFont = new XFont("Verdana", 16, XFontStyleEx.Bold);
        private XFont fieldTitleFont = new XFont("Verdana", 10, XFontStyleEx.Bold);
        private XFont fieldContentFont = new XFont("Verdana", 12, XFontStyleEx.Regular);
        private XFont footerFont = new XFont("Verdana", 10, XFontStyleEx.Bold);

        [Localizable(false)]
        private const string DateTimeFormat = @"yyyy'-'MM'-'dd' 'HH':'mm':'ss K";

        /// <summary>
        /// Work runs through Task.Run, so exceptions surface through the returned task; the stream
        /// is left open. With 4 items the footers read "1 / 4" to "4 / 4" and progress goes 0.25,
        /// 0.5, 0.75, 1.0; with no items there are no item pages and no progress reports.
        /// </summary>
        public Task CreateAsync(VideoSearchReport videoSearchReport, Stream outputStream, IProgress<double> progress = null)
        {
            return Task.Run(() =>
            {
                var document = new PdfDocument();

                document.Info.Title = videoSearchReport.Title;
                document.Info.Creator = Definitions.TelvonexProductName;
                document.Info.Author = videoSearchReport.CreatedBy;

                if (videoSearchReport.Settings.UseFrontPage)
                {
                    AddFrontPage(document, videoSearchReport);
                }

                var index = 0;
                foreach (var item in videoSearchReport.VideoSearchItems)
                {
                    var footer = $"{++index} / {videoSearchReport.VideoSearchItems.Count()}";
                    AddSearchItemPage(document, item, footer);
                    progress?.Report((double)index / videoSearchReport.VideoSearchItems.Count());
                }

                document.Save(outputStream);
            });
        }

        private void AddFrontPage(PdfDocument document, VideoSearchReport videoSearchReport)
        {
            var page = document.AddPage();
            var gfx = XGraphics.FromPdfPage(page);

            var contentRect = new XRect(0, 0, page.Width, page.Height);
            contentRect.Inflate(-margins.X, -margins.Y);

            // The top 15% of the content height is left blank before the title.
            contentRect = AddSpace(contentRect, contentRect.Height * 0.15);

            contentRect = DrawText(gfx, videoSearchReport.Title, titleFont, contentRect);

            if (!string.IsNullOrEmpty(videoSearchReport.Subtitle))
            {
                contentRect = AddSpace(contentRect, 24);
                contentRect = DrawText(gfx, videoSearchReport.Subtitle, subTitleFont, contentRect, XBrushes.DarkGray);
            }

            // Indents by moving the left edge 20 pt right while keeping the bottom-right corner,
            // which also narrows the width.
            contentRect = new XRect(contentRect.TopLeft + new XVector(20, 0), contentRect.BottomRight);

            contentRect = AddSpace(contentRect, 36);

            contentRect = DrawField(gfx, Resources.ReportCreationTimeField, FormatDateTime(videoSearchReport.CreationTime), contentRect);
            contentRect = DrawField(gfx, Resources.ReportCreatedByField, videoSearchReport.CreatedBy, contentRect);
            contentRect = DrawField(gfx, Resources.ReportProducedByField, Definitions.TelvonexProductName, contentRect);

            var numberOfItems = videoSearchReport.VideoSearchItems.Count().ToString();
            contentRect = DrawField(gfx, Resources.ReportNumberOfItemsInReportField, numberOfItems, contentRect);

            // A field with an empty value, such as empty notes, still draws its label, because
            // DrawText skips only the empty value.
            contentRect = DrawField(gfx, Resources.ReportNotesField, videoSearchReport.Notes, contentRect);
        }

        private void AddSearchItemPage(PdfDocument document, VideoSearchItem item, string footer)
        {
            var page = document.AddPage();
            var gfx = XGraphics.FromPdfPage(page);

            // The footer is drawn at a fixed point 20 pt left of the right margin and 20 pt above
            // the page bottom, outside the content rectangle, so it takes no layout space.
            gfx.DrawString(footer, footerFont, XBrushes.DarkGray, new XPoint(page.Width - margins.X - 20, page.Height - 20));

            var contentRect = new XRect(0, 0, page.Width, page.Height);
            contentRect.Inflate(-margins.X, -margins.Y);

            // Only the first snapshot is drawn, capped at half the content height.
            var image = item.Snapshots.FirstOrDefault();
            if (image != null)
            {
                contentRect = DrawImageUnstretched(gfx, page, image, contentRect, contentRect.Height / 2);
            }

            contentRect = AddSpace(contentRect, 8);

            contentRect = DrawText(gfx, item.Title, resultTitleFont, contentRect);
            contentRect = AddSpace(contentRect, 10);

            // Lame indentation
            contentRect = new XRect(contentRect.TopLeft + new XVector(20, 0), contentRect.BottomRight);

            contentRect = DrawField(gfx, Resources.ReportCameraField, item.Camera.Name, contentRect);
            contentRect = DrawField(gfx, Resources.ReportTimeField, FormatDateTime(item.Timestamp), contentRect);

            // Empty values print as "-". Once the rectangle reaches zero height the loop stops, so
            // any remaining fields are dropped rather than moved to another page.
            foreach (var field in item.Fields)
            {
                var value = string.IsNullOrEmpty(field.Value) ? "-" : field.Value;
                contentRect = DrawField(gfx, field.Key, value, contentRect);

                if (contentRect.Height <= 0)
                {
                    break;
                }
            }
        }

        private XRect DrawField(XGraphics gfx, string name, string value, XRect rect)
        {
            rect = DrawText(gfx, name, fieldTitleFont, rect, XBrushes.DarkGray);
            rect = AddSpace(rect, 4);
            rect = DrawText(gfx, value, fieldContentFont, rect);
            return AddSpace(rect, 8);
        }

        /// <summary>
        /// Empty text uses no space. Otherwise the formatter draws the text inside the rectangle,
        /// and the rectangle moves down by one line height of the font.
        /// </summary>
        private XRect DrawText(XGraphics gfx, string text, XFont font, XRect rect, XBrush brush = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return rect;
            }

            var format = new XStringFormat
            {
                LineAlignment = XLineAlignment.Near
            };

            var tf = new XTextFormatter(gfx);
            tf.DrawString(text, font, brush ?? XBrushes.Black, rect, format);

            return AddSpace(rect, font.GetHeight());
        }

        private XRect DrawImageUnstretched(XGraphics gfx, PdfPage page, Image image, XRect rect, double maxHeight = 0)
        {
            var pdfImage = PdfSharp.Drawing.XImage.FromStream(ToPngStream(image));
            var ar = pdfImage.PointWidth / pdfImage.PointHeight; // aspect ratio
            var targetAr = rect.Width / rect.Height;

            XRect destRect;
            // Fits the image by its aspect ratio: an 800x600 image (ratio 1.33) in a 500x700
            // rectangle (ratio 0.71) is width-bound and becomes 500x375. With maxHeight 350 it is
            // then reduced to about 467x350.
            if (ar > targetAr)
            {
                //Try to fit width first
                destRect = new XRect(rect.TopLeft, new XVector(rect.Width, rect.Width / ar));
            }
            else
            {
                //Try to fit height first
                destRect = new XRect(rect.TopLeft, new XVector(rect.Height * ar, rect.Height));
            }

            if (maxHeight > 0 && destRect.Height > maxHeight)
            {
                destRect = new XRect(rect.TopLeft, new XVector(maxHeight * ar, maxHeight));
            }

            gfx.DrawImage(pdfImage, destRect);

            return AddSpace(rect, destRect.Height);
        }

        private static Stream ToPngStream(Image image)
        {
            var stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            // Rewound so XImage reads the PNG from the start.
            stream.Position = 0;
            return stream;
        }

        private XRect AddSpace(XRect rect, double height)
        {
            // With a height of 100, adding 30 moves the top down 30 and leaves 70; adding 120
            // returns a zero-height rectangle at the bottom, so later helpers never get a negative
            // height.
            if (height >= rect.Height)
            {
                return new XRect(rect.Left, rect.Bottom, rect.Width, 0);
            }
            else
            {
                return new XRect(rect.TopLeft + new XVector(0, height), rect.BottomRight);
            }
        }

        private string FormatDateTime(DateTime dateTime)
        {
            // Converts to local time; "K" then appends the local UTC offset, e.g. "+02:00".
            return dateTime.ToLocalTime().ToString(DateTimeFormat);
        }
    }
}
