/*
 * Builds a modal list of available updates for one device and lets the user download each package
 * and its release notes. ShowWindow fills acapItemPanel with one AcapItemControl for each
 * installed version the handler reports an update for. It wires each row's links to
 * SaveAndDisplayRelNotes and DownloadAcapAsync and starts a background release-notes download per
 * row, then blocks in ShowDialog. The handler and device fields are stored by ShowWindow and read
 * by the event handlers, so ShowWindow must run first. On closing, each row's IsForgotten flag is
 * written back to the handler.
 */
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.DeviceBrowser.AcapStore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using CameraAssistantExtension.DeviceBrowser.Util;
using Telvonex.OptimizerCommon.UI;
using Telvonex.ApplicationTracking;

namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
    internal partial class AcapUpdateForm : OptimizerForm
    {
        /// <summary>
        /// Set by ShowWindow; read by the row downloads and by OnFormClosing.
        /// </summary>
        private AcapUpdateHandler acapUpdateHandler;
        private Device device;

        public AcapUpdateForm()
        {
            InitializeComponent();
            Color normalColor = DraraDex.Grey7;
            Color activeColor = DraraDex.Blue4;
            header1.ForeColor = normalColor;
            header2.ForeColor = normalColor;
            header3.ForeColor = normalColor;
            header4.ForeColor = normalColor;
            header5.ForeColor = normalColor;
            header6.ForeColor = normalColor;
            noUpdatesLabel.ForeColor = normalColor;

            footer.BackColor = activeColor;
            panel2.BackColor = activeColor;
            infoLink.LinkColor = Color.White;
            infoLink.ActiveLinkColor = normalColor;
            infoLink.Click += (o, e) =>
            {
                Tracker.Instance.TrackEvent("ACAP Help Window Opened", "DeviceId", DataLoggingHelper.GetDeviceId(device));
                new AcapUpdateHelp().ShowDialog();
            };
            infoIcon.Image = ImageManipulator.Colorize(CameraAssistantExtension.Properties.Resources.Info_16x16, Color.White);

            // Turning AutoScroll off, hiding the scrollbars and turning it back on is a common
            // WinForms sequence to keep the horizontal scrollbar away while vertical scrolling
            // stays automatic.
            acapItemPanel.HorizontalScroll.Maximum = 0;
            acapItemPanel.AutoScroll = false;
            acapItemPanel.VerticalScroll.Visible = false;
            acapItemPanel.AutoScroll = true;

            warningLabel.Text = CameraAssistantExtension.Properties.Resources.AcapUpdateWarning;
            warningLabel.ForeColor = normalColor;
        }

        public void ShowWindow(AcapUpdateHandler acapUpdateHandler, Device device, AcapInstallState acapInstallState)
        {
            this.device = device;
            Text = string.Format(CameraAssistantExtension.Properties.Resources.AcapUpdatesForDevice, device.Name);

            this.acapUpdateHandler = acapUpdateHandler;
            acapItemPanel.Controls.Clear();

            bool updateAvailable = false;
            HardwareInfo hardwareInfo = null;
            // Rows are built only when the install state has a non-empty hardware ID and a
            // firmware string that parses as a Version, such as "10.12.1". A null state, an empty
            // ID or unparsable firmware leaves updateAvailable false, so noUpdatesLabel is shown
            // instead.
            if (!string.IsNullOrEmpty(acapInstallState?.HardwareId) && Version.TryParse(acapInstallState?.Firmware, out Version firmwareVersion))
            {
                hardwareInfo = new HardwareInfo(acapInstallState.HardwareId, firmwareVersion);
                updateAvailable = acapInstallState.AcapVersionList.Any(v => acapUpdateHandler.IsUpdateAvailable(v, hardwareInfo, false));                                                                        // Normal check
            }

            if (updateAvailable)
            {
                foreach (var installedAcapVersion in acapInstallState.AcapVersionList)
                {
                    if (acapUpdateHandler.IsUpdateAvailable(installedAcapVersion, hardwareInfo, false))
                    {
                        var acapRelease = acapUpdateHandler.GetAcapUpdate(installedAcapVersion, hardwareInfo);
                        var name = acapRelease.AcapName;
                        // A row is listed when IsUpdateAvailable with false returns true. It
                        // starts as forgotten when the same query with true returns false.
                        var isForgotten = !acapUpdateHandler.IsUpdateAvailable(installedAcapVersion, hardwareInfo, true);                                                                                         // Special check

                        var control = new AcapItemControl(name, installedAcapVersion.Version, acapRelease, isForgotten);

                        var modelName = GetModelName(device);
                        // The lambdas capture this iteration's control, name, release and model,
                        // so each row's links act on their own release.
                        control.OnDownloadRelnotes += (o, e) =>
                        {
                            SaveAndDisplayRelNotes(control, FormatName(name, acapRelease.AcapVersion.Version, modelName, true));
                        };
                        control.OnDownloadBinary += (o, e) =>
                        {
                            DownloadAcapAsync(control, FormatName(name, acapRelease.AcapVersion.Version, modelName, false)).Track(Tracker.Instance, "Download Acap Binary");
                        };

                        acapItemPanel.Controls.Add(control);

                        // Runs on a pool thread, so the RelNotes setter is reached off the UI
                        // thread and relies on its own BeginInvoke. The notes link stays disabled
                        // until this finishes with non-empty text.
                        Task.Run(async () =>
                        {
                            control.RelNotes = await acapUpdateHandler.DownloadAcapRelNotesAsync(control.AcapRelease);
                        }).Track(Tracker.Instance, "Download Acap Release Notes");
                    }
                }
            }

            headerPanel.Visible = updateAvailable;
            noUpdatesLabel.Visible = !updateAvailable;
            warningLabel.Visible = updateAvailable;
            // UpdateCount is the number of rows added, which is 0 when nothing is listed.
            Tracker.Instance.TrackEvent("Update Window Shown", new Dictionary<string, string>() { { "DeviceId", DataLoggingHelper.GetDeviceId(device) } }, new Dictionary<string, double>() { { "UpdateCount", acapItemPanel.Controls.Count } });
            UpdateScrollBarMargin();
            // Blocks until the dialog closes, and OnFormClosing then persists the forgotten flags.
            ShowDialog();
        }

        private string GetModelName(Device device)
        {
            if (device != null)
            {
                // Takes the first match of one capital letter followed by four digits, so a model
                // "Q6135-LE Camera" gives "Q6135". With no match the result is an empty string,
                // because an unsuccessful Match has an empty Value.
                Regex rg = new Regex(@"[A-Z]\d{4}");
                return rg.Match(device.Model).Value;
            }
            else
                return string.Empty;
        }

        [Localizable(false)]
        private string FormatName(string acapName, string version, string deviceModel, bool isRelNotes)
        {
            var suffix = isRelNotes ? "_RELEASE_NOTES.txt" : ".eap";
            // Whitespace is removed from the name and non-word characters in the version become
            // underscores. The remaining non-word characters are then stripped. For example, "My
            // App", "1.2.3" and "M1234" give "MyApp_1_2_3_M1234.eap", or
            // "MyApp_1_2_3_M1234_RELEASE_NOTES.txt" for notes. An empty model leaves a trailing
            // underscore.
            var temp = string.Format("{0}_{1}_{2}", Regex.Replace(acapName, @"\s", string.Empty), Regex.Replace(version, @"\W", "_"), deviceModel);
            temp = Regex.Replace(temp, @"\s", "_"); // Replace remaining whitespace with underscore
            temp = Regex.Replace(temp, @"\W", string.Empty);
            return temp + suffix;
        }

        private string GetDownloadsFolder()
        {
            var pathString = "{374DE290-123F-4565-9164-39C4925E467B}";

            // The fixed known-folder ID is resolved by the shell, and the native string is freed
            // once it has been copied to a managed string. A null or empty result falls back to
            // the desktop directory.
            NativeMethods.SHGetKnownFolderPath(new Guid(pathString), 0u, IntPtr.Zero, out nint pathPtr);
            var downloadsPath = Marshal.PtrToStringUni(pathPtr);
            Marshal.FreeCoTaskMem(pathPtr);
            if (string.IsNullOrEmpty(downloadsPath))
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
            else
                return downloadsPath;
        }

        private void SaveAndDisplayRelNotes(AcapItemControl control, string fileName)
        {
            // Release notes always go to the desktop directory, not to GetDownloadsFolder, and a
            // file with the same name is overwritten before the new file is opened.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), fileName);

            File.WriteAllText(path, control.RelNotes);
            System.Diagnostics.Process.Start(path);
        }


        [Localizable(false)]
        private async Task DownloadAcapAsync(AcapItemControl control, string fileName)
        {
            // Recorded before the download starts, so it is logged whether or not the download
            // succeeds.
            Tracker.Instance.TrackEvent(
                "ACAP Downloaded",
                new Dictionary<string, string>
                {
                    ["AcapName"] = control.AcapName,
                    ["AcapId"] = control.AcapRelease.AcapId.ToString(),
                    ["AcapVersion"] = control.AcapRelease.AcapVersion.Version,
                    ["DeviceId"] = DataLoggingHelper.GetDeviceId(device)
                },
                null);

            control.SetDownloadStatus(DownloadStatus.Processing);

            byte[] binary = null;
            // Any exception from the download is reported and swallowed, which leaves binary null
            // so the row shows the Error state instead of the task faulting.
            try
            {
                binary = await acapUpdateHandler.DownloadAcapBinaryAsync(control.AcapRelease);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("Download ACAP Error", ex, null);
            }

            if (binary != null)
            {
                // The call starts from a Click handler on the UI thread, so the await resumes
                // there and the file write and status change run on that thread. WriteAllBytes
                // replaces an earlier download that has the same name.
                var destinationPath = Path.Combine(GetDownloadsFolder(), fileName);
                File.WriteAllBytes(destinationPath, binary);
                control.Path = destinationPath;
                control.SetDownloadStatus(DownloadStatus.Done);
            }
            else
            {
                control.SetDownloadStatus(DownloadStatus.Error);
            }
        }

        private void UpdateScrollBarMargin()
        {
            var padding = acapItemPanel.Padding;
            // Eight pixels of right padding keep the rows clear of a visible vertical scrollbar;
            // without a scrollbar the padding is 0.
            padding.Right = acapItemPanel.VerticalScroll.Visible ? 8 : 0;
            acapItemPanel.Padding = padding;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            var controls = acapItemPanel.Controls;
            // ShowWindow adds only AcapItemControl instances to this panel, so the cast in foreach
            // holds. Every row's final flag is sent to the handler, including rows whose flag
            // never changed.
            foreach (AcapItemControl c in controls)
            {
                var isForgotten = c.IsForgotten;
                if (isForgotten)
                {
                    acapUpdateHandler.AddForgottenVersion(c.AcapRelease);
                }
                else
                {
                    acapUpdateHandler.RemoveForgottenVersion(c.AcapRelease);
                }
            }
        }
    }
}
