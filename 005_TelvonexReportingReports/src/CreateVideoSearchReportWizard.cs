/*
 * Steps the user through a list of video search results one at a time, letting them pick snapshots
 * for each result before the list becomes a report. The Load handler schedules LoadVideoSearchItem
 * for the first item. Each Create/Next click copies the selected snapshots into the current item,
 * then either loads the next item or, on the last one, stores the save folder and closes with
 * DialogResult.OK. The step-size combo box sets the snapshot selector's minimum spacing and is
 * remembered per camera through the settings store. CreateOutputFileName and the VideoSearchReport
 * property expose the chosen file path and the collected items.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Properties;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using static Telvonex.OptimizerCommon.UI.Controls.Snapshot.SnapshotSelector;

namespace Telvonex.Reporting.Reports
{
    public partial class CreateVideoSearchReportWizard : OptimizerForm
    {
        [Localizable(false)]
        private const string MilestoneFolderName = "Milestone";

        [Localizable(false)]
        private const string DateTimeFormat = "yyyy-MM-dd--HH-mm-ss";

        private readonly IReportWizardSettingsStore reportWizardSettingsStore;
        private readonly List<VideoSearchItem> videoSearchItems;
        /// <summary>
        /// Starts at int.MaxValue so that the first LoadVideoSearchItem(0) never hits its
        /// same-index early return. It also makes StepSizeComboBox_SelectedIndexChanged ignore
        /// selection changes made before any item has loaded.
        /// </summary>
        private int videoSearchItemIndex = int.MaxValue;
        /// <summary>
        /// True while LoadVideoSearchItem restores the stored step size into the combo box, so that
        /// the SelectedIndexChanged handler does not treat the restored value as a user choice and
        /// write it back.
        /// </summary>
        private bool isLoadingVideoSearchItem;

        [Localizable(false)]
        private string stepSizeFormat = "{0} ms";

        /// <summary>
        /// Reads the number back out of items built with stepSizeFormat, so the two must change
        /// together; "500 ms" gives group 1 = "500".
        /// </summary>
        private Regex stepSizeRegex = new Regex(@"(\d+)\sms", RegexOptions.Compiled);

        /// <summary>
        /// Builds a new report on every read from the current text boxes, the first cached login's
        /// user name (null when none is cached) and the shared videoSearchItems list, so snapshots
        /// added by the wizard are included; the creation time is UTC at the moment of reading.
        /// </summary>
        public VideoSearchReport VideoSearchReport => new VideoSearchReport(Resources.SearchReportDefaultTitle, 
            reportNameTextBox.Text, notesTextBox.Text,  DateTime.UtcNow, LoginSettingsCache.LoginSettings?.FirstOrDefault()?.FullyQualifiedUserName, 
            new ReportSettings(true), videoSearchItems);

        /// <summary>
        /// The list is kept by reference, and the wizard replaces its entries in place, so the
        /// caller's list sees the changes.
        /// </summary>
        public CreateVideoSearchReportWizard(List<VideoSearchItem> videoSearchItems)
        {
            this.videoSearchItems = videoSearchItems;
            reportWizardSettingsStore = new ReportWizardSettingsStore();

            InitializeComponent();

            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            verticalDivider.BackColor = DraraDex.Grey5;
            reportDestinationLinkLabel.LinkColor = DraraDex.Blue4;
            reportDestinationLinkLabel.Text = GetValidSavePath(reportWizardSettingsStore.GetReportSaveDirectoryPath());
            reportDestinationToolTip = new ToolTip();
            reportDestinationToolTip.SetToolTip(reportDestinationLinkLabel, reportDestinationLinkLabel.Text);
            // Index 0 is the minimum-step label and the rest are fixed steps. LoadVideoSearchItem
            // selects by exact text, so a stored value not in this list, such as 300, gives
            // FindStringExact -1 and leaves nothing selected.
            stepSizeComboBox.Items.AddRange(new object[]
            {
                Resources.MinimumStepSizeLable,
                string.Format(stepSizeFormat, 100),
                string.Format(stepSizeFormat, 200),
                string.Format(stepSizeFormat, 500),
                string.Format(stepSizeFormat, 1000)
            });
        }

        [Localizable(false)]
        public string CreateOutputFileName()
        {
            // Falls back to the resource root name when the name box is empty; otherwise invalid
            // file-name characters are replaced, e.g. "Lobby:North" becomes
            // "Lobby_North_<yyyy-MM-dd--HH-mm-ss>.pdf" inside the folder shown on the link label,
            // using local time.
            var reportName = Resources.ReportFileRootName;

            if (!string.IsNullOrEmpty(reportNameTextBox.Text))
            {
                reportName = MakeSafeFileName(reportNameTextBox.Text);
            }

            var timestamp = DateTime.Now.ToString(DateTimeFormat);

            return Path.Combine(reportDestinationLinkLabel.Text, $"{reportName}_{timestamp}.pdf");
        }

        private void LoadVideoSearchItem(int index)
        {
            try
            {
                // Clamps into range: -3 becomes 0 and Count+5 becomes Count-1. With an empty list
                // the result is 0, the indexing below throws, and the catch shows the error and
                // closes the form.
                index = Math.Max(0, Math.Min(videoSearchItems.Count - 1, index));

                if (index == videoSearchItemIndex)
                {
                    return;
                }

                isLoadingVideoSearchItem = true;
                videoSearchItemIndex = index;

                var searchItem = videoSearchItems[videoSearchItemIndex];

                // The header gets a 1-based position and the total, so index 2 of 5 items passes 3
                // and 5.
                var searchItemIndexText = string.Format(Resources.VideoSearchItemHeaderText, videoSearchItemIndex + 1, videoSearchItems.Count);
                videoSearchItemTitle.Text = $"{searchItemIndexText}: {searchItem.Title}";
                cameraNameLabel.Text = searchItem.Camera.Name;
                timestampLabel.Text = searchItem.Timestamp.ToLocalTime().ToString();

                var deviceSettings = reportWizardSettingsStore.GetDeviceSettings(searchItem.Camera.FQID);
                // A stored step size of zero or less means the minimum option; any other value is
                // turned into its "N ms" text and looked up in the list.
                if (deviceSettings.StepSizeMs <= 0)
                {
                    stepSizeComboBox.SelectedItem = Resources.MinimumStepSizeLable;
                }
                else
                {
                    var stepSizeText = string.Format(stepSizeFormat, deviceSettings.StepSizeMs);
                    stepSizeComboBox.SelectedIndex = stepSizeComboBox.FindStringExact(stepSizeText);
                }

                // The selector is re-initialised with the stored step size, which may be 0 for the
                // minimum option.
                snapshotSelector.Init(searchItem.Camera.FQID, searchItem.Timestamp, deviceSettings.StepSizeMs);
                createAndNextButton.Text = IsLastResult() ? Resources.ReportCreate : Resources.ReportNext;

                isLoadingVideoSearchItem = false;
            }
            catch (Exception ex)
            {
                // A failed load reports the message, closes the wizard and then tracks the
                // exception.
                new InfoDisplay(string.Format(Resources.ReportSearchItemLoadError, ex.Message)).ShowDialog();
                Close();
                Tracker.Instance.TrackException(ex);
            }
        }

        private bool IsLastResult()
        {
            // Uses >= so the int.MaxValue starting index also counts as last.
            return videoSearchItemIndex >= videoSearchItems.Count - 1;
        }

        private string MakeSafeFileName(string text)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                text = text.Replace(c, '_');
            }
            return text;
        }

        private void CreateVideoSearchReportWizard_Load(object sender, EventArgs e)
        {
            try
            {
                // The continuation runs on a thread-pool thread after 100 ms, so Invoke moves
                // LoadVideoSearchItem back onto the UI thread. The try only covers scheduling;
                // errors during loading are handled inside LoadVideoSearchItem.
                Task.Delay(100).ContinueWith(a => Invoke(new Action<int>(LoadVideoSearchItem), 0));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ReportDestinationLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens at the current destination, or at the fallback folder when that path no
                // longer exists.
                var folderBrowserDialog = new FolderBrowserDialog
                {
                    SelectedPath = GetValidSavePath(reportDestinationLinkLabel.Text)
                };

                if (DialogResult.OK == folderBrowserDialog.ShowDialog())
                {
                    reportDestinationLinkLabel.Text = folderBrowserDialog.SelectedPath;
                    reportDestinationToolTip.SetToolTip(reportDestinationLinkLabel, reportDestinationLinkLabel.Text);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void CreateAndNextButton_Click(object sender, EventArgs e)
        {
            try
            {
                // When snapshots are selected, the item is replaced by a copy whose timestamp is
                // the earliest selected snapshot's, with title, camera and fields carried over.
                // The images are then appended to whichever item now sits at that index.
                if (snapshotSelector.SelectedSnapshots.Count > 0)
                {
                    videoSearchItems[videoSearchItemIndex] = new VideoSearchItem(
                        videoSearchItems[videoSearchItemIndex].Title,
                        snapshotSelector.SelectedSnapshots.Min(s => s.Timestamp),
                        videoSearchItems[videoSearchItemIndex].Camera,
                        videoSearchItems[videoSearchItemIndex].Fields);
                }

                var images = snapshotSelector.SelectedSnapshots.Select(s => s.Image);
                videoSearchItems[videoSearchItemIndex].Snapshots.AddRange(images);

                if (IsLastResult())
                {
                    // The folder is checked before it is persisted, so the next wizard starts in a
                    // folder that existed when this report was created.
                    var savePath = GetValidSavePath(reportDestinationLinkLabel.Text);

                    reportWizardSettingsStore.SetReportSaveDirectoryPath(savePath);

                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    LoadVideoSearchItem(videoSearchItemIndex + 1);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void StepSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (isLoadingVideoSearchItem)
                {
                    return;
                }

                // Guards against the int.MaxValue index used before the first item loads.
                if (videoSearchItemIndex >= videoSearchItems.Count)
                {
                    return;
                }

                var stepSizeText = (string)stepSizeComboBox.SelectedItem;
                // The minimum label maps to 0. Text the regex cannot parse leaves MinStepSizeMs
                // unchanged, and that unchanged value is still stored.
                if (stepSizeText == Resources.MinimumStepSizeLable)
                {
                    snapshotSelector.MinStepSizeMs = 0;
                }
                else
                {
                    var match = stepSizeRegex.Match(stepSizeText);
                    if (match.Success && double.TryParse(match.Groups[1].Value, out double newStepSizeMs))
                    {
                        snapshotSelector.MinStepSizeMs = newStepSizeMs;
                    }
                }

                var cameraFQID = videoSearchItems[videoSearchItemIndex].Camera.FQID;

                var deviceSettings = reportWizardSettingsStore.GetDeviceSettings(cameraFQID);
                // Stored under the camera's FQID, so later items from the same camera open with
                // this step size.
                deviceSettings.StepSizeMs = snapshotSelector.MinStepSizeMs;
                reportWizardSettingsStore.SetDeviceSettings(cameraFQID, deviceSettings);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// A null, empty or missing directory is replaced by a "Milestone" folder under the user's
        /// Personal folder; that folder is not created here.
        /// </summary>
        private string GetValidSavePath(string pathToValidate)
        {
            if (!Directory.Exists(pathToValidate))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), MilestoneFolderName);
            }

            return pathToValidate;
        }
    }
}
