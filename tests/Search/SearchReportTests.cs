/*
 * Checks the PDF that PdfSearchReportService writes for a VideoSearchReport: a front page with the
 * report's title, description and operator, then one page per search result with its text, camera
 * name, fields, position and snapshot. The first test builds the report by hand and records
 * progress synchronously. The second builds the report through CreateVideoSearchReportWizard on
 * the shared WinForms thread, with a timer pressing its button once per result. Both load the site
 * file first, because cameras are looked up by name in SiteFile.Current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Telvonex.Reporting.Reports;
using UglyToad.PdfPig;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.Search
{
    [Collection("VideoOS site")]
    public class SearchReportTests
    {
        [Fact]
        public void ReportHasAFrontPageAndOnePagePerResultWithItsFieldsAndSnapshot()
        {
            // Both tests begin here, because the cameras are looked up by name in
            // SiteFile.Current, which this call sets.
            SiteFile.Load(SiteFile.DefaultPath());
            var camera = SiteFile.Current.FindByName("Entrance camera");
            var time = new DateTime(2024, 5, 1, 12, 0, 10, DateTimeKind.Utc);
            // The empty "Model" value checks that a blank field does not stop the result's page
            // from being written.
            var first = new VideoSearchItem("ABC123", time, camera, new Dictionary<string, string> { { "Brand", "Volvo" }, { "Model", "" } });
            // Only the first result gets a snapshot, so page 2 is expected to hold exactly one
            // image.
            first.Snapshots.Add(new Bitmap(64, 48));
            var second = new VideoSearchItem("XYZ789", time.AddMinutes(1), camera, new Dictionary<string, string> { { "Brand", "BMW" } });
            var report = new VideoSearchReport("Search report", "Gate", "Two cars", time, "operator", new ReportSettings(true), new List<VideoSearchItem> { first, second });

            var progress = new List<double>();
            var stream = new MemoryStream();
            new PdfSearchReportService().CreateAsync(report, stream, new SyncProgress(progress)).Wait();

            using (var pdf = PdfDocument.Open(stream.ToArray()))
            {
                // One front page plus one page per result: 1 + 2 = 3.
                Assert.Equal(3, pdf.NumberOfPages);
                string front = Text(pdf.GetPage(1));
                Assert.Contains("Search report", front);
                Assert.Contains("Two cars", front);
                Assert.Contains("operator", front);
                string page = Text(pdf.GetPage(2));
                Assert.Contains("ABC123", page);
                Assert.Contains("Entrance camera", page);
                Assert.Contains("Volvo", page);
                // The first result's page shows its position among the two results.
                Assert.Contains("1 / 2", page);
                Assert.Single(pdf.GetPage(2).GetImages());
                Assert.Contains("XYZ789", Text(pdf.GetPage(3)));
                // The report title is also written into the PDF document's metadata, not only onto
                // the front page.
                Assert.Equal("Search report", pdf.Information.Title);
            }
            // Progress is reported once per result as a fraction of the total: 1/2 = 0.5, then 2/2
            // = 1.0.
            Assert.Equal(new[] { 0.5, 1.0 }, progress);
        }

        [Fact]
        public void WizardAsTheToolbarRunsItKeepsEachResultsSnapshotThroughLaterResults()
        {
            SiteFile.Load(SiteFile.DefaultPath());
            var entrance = SiteFile.Current.FindByName("Entrance camera");
            var noon = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            // The site's recording has Entrance camera frames around 12:00:10 and 12:04:04; the
            // Parking camera has none.
            var items = new List<VideoSearchItem>
            {
                new VideoSearchItem("ABC123", noon.AddSeconds(10), entrance, new Dictionary<string, string>()),
                new VideoSearchItem("PARK42", noon.AddMinutes(5), SiteFile.Current.FindByName("Parking camera"), new Dictionary<string, string>()),
                new VideoSearchItem("Vehicle type car", noon.AddSeconds(244), entrance, new Dictionary<string, string>())
            };
            VideoSearchReport report = null;
            // The wizard is shown on the WinForms thread so that the continuations of its awaits
            // run on the thread that pumps its messages. Exceptions thrown inside are rethrown
            // here.
            WinFormsThread.Run(() =>
            {
                // As the toolbar: the wizard is shown, its button pressed on each result, and it is
                // disposed before the report is written.
                using (var wizard = new CreateVideoSearchReportWizard(items))
                using (var next = new System.Windows.Forms.Timer { Interval = 500 })
                {
                    // Every 500 ms the button is looked up by name through all child controls and
                    // clicked. Single throws if the search finds no button or more than one.
                    next.Tick += (s, e) => ((System.Windows.Forms.Button)wizard.Controls.Find("createAndNextButton", true).Single()).PerformClick();
                    next.Start();
                    // ShowDialog pumps messages until the wizard closes, which is expected to
                    // happen with OK after the last result.
                    Assert.Equal(System.Windows.Forms.DialogResult.OK, wizard.ShowDialog());
                    // The report is read before the using block disposes the wizard, as the
                    // toolbar does.
                    report = wizard.VideoSearchReport;
                }
            });
            // ABC123 has one earlier frame (12:00:09.8): the default pick is still its own frame.
            Assert.Equal(noon.AddSeconds(10), report.VideoSearchItems[0].Timestamp);
            var stream = new MemoryStream();
            new PdfSearchReportService().CreateAsync(report, stream).Wait();

            using (var pdf = PdfDocument.Open(stream.ToArray()))
            {
                // Front page plus three result pages; PARK42 still gets a page although its camera
                // has no frames.
                Assert.Equal(4, pdf.NumberOfPages);
                Assert.Contains("ABC123", Text(pdf.GetPage(2)));
                // The quoted separators keep the expected text in the same form whatever the
                // current culture is.
                Assert.Contains(noon.AddSeconds(10).ToLocalTime().ToString("yyyy'-'MM'-'dd HH':'mm':'ss"), Text(pdf.GetPage(2)));
                Assert.Single(pdf.GetPage(2).GetImages());
                Assert.Contains("PARK42", Text(pdf.GetPage(3)));
                Assert.Contains("Vehicle type car", Text(pdf.GetPage(4)));
                // The last result still has its image. This shows that processing later results
                // did not drop snapshots already taken.
                Assert.Single(pdf.GetPage(4).GetImages());
            }
        }

        private static string Text(UglyToad.PdfPig.Content.Page page) => string.Join(" ", page.GetWords().Select(w => w.Text));

        private class SyncProgress : IProgress<double>
        {
            private readonly List<double> values;

            public SyncProgress(List<double> values) => this.values = values;

            public void Report(double value) => values.Add(value);
        }
    }
}
