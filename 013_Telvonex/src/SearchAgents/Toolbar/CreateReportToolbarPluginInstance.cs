/*
 * Adds a search toolbar action that turns the selected search results into a PDF report. Activate
 * resolves each result to a camera, warns about results without a camera, and shows the report
 * wizard. If the user confirms, it starts CreateReportAsync without awaiting it. Progress and
 * outcome appear in one shared notification, whose button opens Explorer at the last report.
 * CreateReportAsync writes lastReportLocation and the button handler reads it. Dispose releases
 * the notification.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.Reporting.Reports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Toolbar
{
    public class CreateReportToolbarPluginInstance : SearchToolbarPluginInstance, IDisposable
    {
        private readonly SmartClientNotification smartClientNotification;

        /// <summary>
        /// Empty while a report is being created and after a failure, and set to the file path only
        /// after a successful write.
        /// </summary>
        private string lastReportLocation;

        public CreateReportToolbarPluginInstance()
        {
            // The notification is created once per instance and reused for every report. Its
            // button is wired here so it can reveal the latest file.
            smartClientNotification = new SmartClientNotification(this);
            smartClientNotification.OnButtonClicked += this.SmartClientNotification_OnButtonClicked;
        }

        public override void Init()
        {
            try
            {
                this.Title = Properties.Resources.ReportToolbarTitle;
                this.Tooltip = Properties.Resources.ReportToolbarTooltip;
                this.Icon = Telvonex.OptimizerCommon.Properties.Resources.Optimizer;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        public override ActivateResult Activate(IEnumerable<SearchResultData> searchResults)
        {
            try
            {
                // Hide the notification if it is still displayed
                this.smartClientNotification.Hide();

                // Check with cameras are available in XProtect
                var cameraItems = this.CreateVideoSearchItem(searchResults);
                // When no result resolves to a camera, the wizard is never shown.
                if (cameraItems.Count == 0)
                {
                    new InfoDisplay(Properties.Resources.ReportToolbarAllMissingCameras).ShowDialog();
                    return ActivateResult.Default;
                }
                else if (cameraItems.Count < searchResults.Count())
                {
                    new InfoDisplay(Properties.Resources.ReportToolbarSomeMissingCameras).ShowDialog();
                }

                // Show wizard dialog
                var dlg = new CreateVideoSearchReportWizard(cameraItems);
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    Tracker.Instance.TrackEvent("PDF Report Created", "ItemCount", cameraItems.Count);
                    var fileName = dlg.CreateOutputFileName();
                    // Not awaited, so Activate returns while the PDF is still being written. Track
                    // records the task's outcome under "Create Report".
                    this.CreateReportAsync(fileName, dlg.VideoSearchReport).Track(Tracker.Instance, "Create Report");
                }

                // The dialog is disposed only after the file name and report have been taken from
                // it. A full garbage collection is then forced.
                dlg.Dispose();
                GC.Collect();
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }

            return ActivateResult.Default;
        }

        private async Task CreateReportAsync(string fileName, VideoSearchReport videoSearchReport)
        {
            try
            {
                // Cleared first, so the open-folder button never points at an older report while
                // this one is being written.
                this.lastReportLocation = string.Empty;
                this.smartClientNotification.Show(Properties.Resources.ReportToolbarCreateReportNotification, SmartClientMessageDataType.Information);

                var fileInfo = new FileInfo(fileName);
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }

                // FileInfo.Create creates or overwrites the file. The stream is disposed only
                // after the writer's task completes.
                using (var destinationStream = fileInfo.Create())
                {
                    ISearchReportService writer = new PdfSearchReportService();
                    // The writer receives the notification so it can update it while the report is
                    // generated.
                    await writer.CreateAsync(videoSearchReport, destinationStream, this.smartClientNotification);
                }

                this.lastReportLocation = fileName;
                this.smartClientNotification.Show(string.Format(Properties.Resources.ReportToolbarReportCreatedNotification, Path.GetFileName(fileName)), SmartClientMessageDataType.Information, Properties.Resources.ReportToolbarOpenFolder);
                Tracker.Instance.TrackEvent("Created PDF Search Report", "Context", "CentralizedSearch");
            }
            catch (Exception e)
            {
                this.smartClientNotification.Show(string.Format(Properties.Resources.ReportToolbarCreationError, e.Message), SmartClientMessageDataType.Error);

                // IO and access errors are only shown to the user. Any other exception is shown
                // and then rethrown into the returned task.
                if (e is IOException || e is UnauthorizedAccessException)
                {
                    return;
                }
                throw;
            }
        }

        [Localizable(false)]
        private List<VideoSearchItem> CreateVideoSearchItem(IEnumerable<SearchResultData> searchResults)
        {
            var videoSearchItems = new List<VideoSearchItem>();

            foreach (var searchResult in searchResults)
            {
                var camera = GetCameraFromSearchResult(searchResult);
                if (camera == null)
                {
                    Telvonex.LoggerRegistryConfig.Log.Error("Could not find camera for search result: " + searchResult.Title);
                    continue;
                }

                // Blocks synchronously on the cached properties. Properties are grouped by title
                // and only the first value of each title is kept, with line breaks flattened to "
                // | ". For example, two "Speed" entries leave only the first.
                var propertyGroups = searchResult.GetCachedPropertiesAsync(System.Threading.CancellationToken.None).Result.GroupBy(p => p.Title);
                var properties = propertyGroups.ToDictionary(g => g.Key, g => g.First().Value.Replace(Environment.NewLine, " | "));
                videoSearchItems.Add(new VideoSearchItem(searchResult.Title, searchResult.TriggerTime, camera, properties));
            }

            return videoSearchItems;
        }

        private Item GetCameraFromSearchResult(SearchResultData searchResult)
        {
            // A camera result is used as is, and a metadata result maps to its first related
            // camera. Any other kind returns null, which the caller counts as a missing camera.
            if (searchResult.Item.FQID.Kind == Kind.Camera)
            {
                return searchResult.Item;
            }

            if (searchResult.Item.FQID.Kind == Kind.Metadata)
            {
                return DeviceItem.GetFirstRelatedCamera(searchResult.Item);
            }

            return null;
        }

        private void SmartClientNotification_OnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The "/select," argument makes Explorer open the folder with the report file
                // highlighted.
                Process.Start("explorer.exe", "/select,\"" + lastReportLocation + "\"");
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: the notification is released only on an explicit Dispose,
        /// never from a finalizer path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.smartClientNotification.Dispose();
            }
        }
    }
}
