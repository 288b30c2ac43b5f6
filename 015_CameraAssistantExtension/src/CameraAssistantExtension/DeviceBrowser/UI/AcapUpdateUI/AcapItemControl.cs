/*
 * Shows one available update as a row with its name, installed version, latest version, a download
 * link, a release-notes link and a toggle that flips IsForgotten. The owning form subscribes to
 * OnDownloadBinary and OnDownloadRelnotes, which pass straight through to the two link labels'
 * Click events. It then drives the row through SetDownloadStatus and fills Path and RelNotes.
 * RelNotes can be set from a worker thread, so its setter moves the enable step onto the UI
 * thread. IsForgotten changes only in the constructor and the toggle, and the owner reads it.
 */
using CameraAssistantExtension.DeviceBrowser.AcapStore;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CameraAssistantExtension.DeviceBrowser.UI.AcapUpdateUI
{
    internal partial class AcapItemControl : UserControl
    {
        public AcapItemControl(string acapName, string installedVersion, AcapRelease acapRelease, bool isForgotten)
        {
            InitializeComponent();
            IsForgotten = isForgotten;
            AcapRelease = acapRelease;

            Color normal = new Theme().ForeColor;
            Color active = DraraDex.Blue4;

            nameLabel.ForeColor = normal;
            AcapName = acapName;
            nameLabel.Text = AcapName;

            latestLabel.ForeColor = normal;
            latestLabel.Text = acapRelease.AcapVersion.Version;

            installedLabel.ForeColor = normal;
            installedLabel.Text = installedVersion;

            binaryLabel.LinkColor = normal;
            binaryLabel.ActiveLinkColor = active;

            pathLabel.LinkColor = normal;
            pathLabel.ActiveLinkColor = active;
            // Copies the saved file's path to the clipboard and greys the link to show it was
            // used. An ExternalException, raised when the clipboard cannot be accessed, is
            // swallowed, so the click then does nothing.
            pathLabel.Click += (o, e) =>
            {
                try
                {
                    Clipboard.SetText(Path);
                    pathLabel.LinkColor = DraraDex.Grey5;
                }
                catch (System.Runtime.InteropServices.ExternalException)
                { }
            };

            relnotesLabel.LinkColor = normal;
            relnotesLabel.ActiveLinkColor = active;
            relnotesLabel.Click += (o, e) =>
            {
                relnotesLabel.LinkColor = DraraDex.Grey5;
            };
            // Stays disabled until the RelNotes setter receives non-empty text.
            relnotesLabel.Enabled = false;

            notificationLabel.ActiveLinkColor = active;
            notificationLabel.LinkColor = normal;

            bellIcon.Image = ImageManipulator.Colorize(Properties.Resources.Bell_16x16, active);
            toolTip.SetToolTip(bellIcon, Properties.Resources.AcapNotificationTooltip);

            // Applies the label text, bell and tooltip for the starting IsForgotten value; each
            // later click flips the flag and applies them again.
            ToggleNotify();
            notificationLabel.Click += (o, e) =>
            {
                IsForgotten = !IsForgotten;
                ToggleNotify();
            };

            // Ready falls to the default branch, so the row starts with the status icon hidden and
            // the download link visible.
            SetDownloadStatus(DownloadStatus.Ready);

            toolTip.SetToolTip(binaryLabel, Properties.Resources.AcapDownloadTooltip);
            toolTip.SetToolTip(relnotesLabel, Properties.Resources.AcapRelnotesTooltip);
            marqueeBar1.ForeColor = active;
        }

        /// <summary>
        /// Subscribers are attached to binaryLabel.Click itself, so the sender they receive is the
        /// link label, not this control.
        /// </summary>
        public event EventHandler OnDownloadBinary
        {
            add
            {
                binaryLabel.Click += value;
            }
            remove
            {
                binaryLabel.Click -= value;
            }
        }

        public event EventHandler OnDownloadRelnotes
        {
            add
            {
                relnotesLabel.Click += value;
            }
            remove
            {
                relnotesLabel.Click -= value;
            }
        }

        public AcapRelease AcapRelease { get; private set; }

        public bool IsForgotten { get; private set; }

        public string Path { get; set; }

        public string AcapName { get; private set; }

        private string relNotes;

        public string RelNotes
        {
            get
            {
                return relNotes;
            }
            set
            {
                relNotes = value;
                // BeginInvoke needs a handle. If the handle does not exist yet or the text is
                // empty, only the field is stored and the label keeps its current Enabled state.
                if (IsHandleCreated && !string.IsNullOrEmpty(relNotes))
                {
                    BeginInvoke(new Action(() =>
                    {
                        relnotesLabel.Enabled = true;
                    }));
                }
            }
        }

        /// <summary>
        /// Processing leaves statusIcon untouched, so an error icon from an earlier attempt stays
        /// visible during a retry. Error shows binaryLabel again so the user can retry. Done swaps
        /// the download link for pathLabel, whose click copies Path, so Path should be set before
        /// Done.
        /// </summary>
        public void SetDownloadStatus(DownloadStatus status)
        {
            switch (status)
            {
                case DownloadStatus.Done:
                    marqueeBar1.Stop(false);
                    marqueeBar1.Visible = false;
                    statusIcon.Image = ImageManipulator.Colorize(CameraAssistantExtension.Properties.Resources.Check_16x16, DraraDex.Blue4);
                    statusIcon.Visible = true;
                    binaryLabel.Visible = false;
                    pathLabel.Visible = true;
                    toolTip.SetToolTip(statusIcon, Properties.Resources.AcapDownloadedTooltip);
                    break;
                case DownloadStatus.Processing:
                    marqueeBar1.Start();
                    marqueeBar1.Visible = true;
                    binaryLabel.Visible = false;
                    break;
                case DownloadStatus.Error:
                    marqueeBar1.Stop(false);
                    marqueeBar1.Visible = false;
                    statusIcon.Image = ImageManipulator.Colorize(CameraAssistantExtension.Properties.Resources.InfoOutline_16x16, DraraDex.Red);
                    binaryLabel.Visible = true;
                    statusIcon.Visible = true;
                    toolTip.SetToolTip(statusIcon, Properties.Resources.AcapDownloadFailedTooltip);
                    break;
                default:
                    statusIcon.Visible = false;
                    break;
            }
        }

        private void ToggleNotify()
        {
            // The label text and its tooltip switch between the paired Show/Hide and
            // Notify/DontNotify resources, and the bell is visible only while the row is not
            // forgotten.
            notificationLabel.Text = IsForgotten ? Properties.Resources.AcapNotificationShow : Properties.Resources.AcapNotificationHide;
            bellIcon.Visible = !IsForgotten;
            if (IsForgotten)
            {
                toolTip.SetToolTip(notificationLabel, Properties.Resources.AcapNotifyVersionTooltip);
            }
            else
            {
                toolTip.SetToolTip(notificationLabel, Properties.Resources.AcapDontNotifyVersionTooltip);
            }
        }
    }
}
