/*
 * Shows a borderless popup with one row per audio group linked to a camera, from which a user can
 * play a media clip or push to talk. The constructor builds the rows. It sends each row's play and
 * talk events to one shared AudioGroupController. The controller's error and audio meter events
 * come back to update the rows and the header meter. Controller events are subscribed before any
 * group is registered or set up, so errors raised during setup reach the handlers. The three mouse
 * handlers let the window be dragged by its body or header, and most actions and failures are
 * reported to Tracker.Instance.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.Client.Forms
{
    /// <summary>
    /// Hosts one AudioGroupControl per associated group and holds the state for the drag gesture
    /// and for the current talk session.
    /// </summary>
    public class SpeakerControlWindow : Form
    {
        /// <summary>
        /// A single controller serves every row, so every group is registered, set up, played and
        /// spoken to through this instance, and it is disposed with the form.
        /// </summary>
        private readonly AudioGroupController audioGroupController = new AudioGroupController();
        /// <summary>
        /// Used to find which rows contain a speaker named in an AudioException; filled in the same
        /// order as the rows of audioGroupsPanel.
        /// </summary>
        private List<AudioGroupControl> audioGroupControls = new List<AudioGroupControl>();
        /// <summary>
        /// Screen cursor position and window location captured at mouse down; dragging moves the
        /// window by the cursor's offset from this start point.
        /// </summary>
        private Point cursorStartMovePosition;
        private bool isMouseDown = false;
        private Point windowStartMoveLocation;
        /// <summary>
        /// Replaced on each talk press and cancelled on release, which ends the
        /// SpeakToSpeakersAsync call it was passed to.
        /// </summary>
        private CancellationTokenSource talkCancellationTokenSource;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ProgressBar audioMeter;
        private TableLayoutPanel audioGroupsPanel;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private AudioGroupControl audioGroupControl1;
        private IconButton closeButton;
        private PictureBox pictureBox1;
        private Label label2;
        private Panel panel2;

        public SpeakerControlWindow(List<AudioGroup> audioGroups, FQID cameraFQID)
        {
            InitializeComponent();

            // Removes the designer placeholder audioGroupControl1, so the panel holds only the
            // rows added at runtime.
            audioGroupsPanel.Controls.Clear();

            ThemeControls();

            audioGroupController.OnErrorOccurred += AudioGroupController_OnErrorOccurred;
            audioGroupController.OnAudioMeterChanged += SpeakerController_OnAudioMeterChanged;

            InitializeAudioGroupControls(audioGroups, cameraFQID);

            // Because the panel was cleared and one control is added per group, this equals the
            // number of associated groups, or 0 if the lookup failed.
            double audioGroupCount = audioGroupsPanel.Controls.Count;

            Tracker.Instance.TrackEvent("Speaker Popup Opened",
                "SpeakerGroupCount", audioGroupCount);
        }

        private void ThemeControls()
        {
            // Grey8 is the default, and Grey7 replaces it under the dark client theme; panel1 is
            // themed automatically, and the close button copies panel1's color so it blends into
            // the header.
            Color backColor = DraraDex.Grey8;

            if(VideoOS.Platform.ClientControl.Instance.Theme.ThemeType == VideoOS.Platform.Client.ThemeType.Dark)
            {
                backColor = DraraDex.Grey7;
            }

            VideoOS.Platform.ClientControl.Instance.RegisterUIControlForAutoTheming(panel1);
            panel2.BackColor = backColor;
            this.BackColor = backColor;
            closeButton.BackColor = panel1.BackColor;
        }

        private void AudioGroupControl_OnPlayButtonClicked(object sender, EventArgs e)
        {
            try
            {
                AudioGroupControl audioGroupControl = (AudioGroupControl)sender;

                Dictionary<string, double> intParams = new Dictionary<string, double>();
                // The metric dictionary holds doubles, so the zone flag is sent as 1 or 0.
                int isZone = audioGroupControl.ActiveAudioGroup is Zone ? 1 : 0;

                intParams.Add("SpeakerCount", audioGroupControl.ActiveAudioGroup.SpeakerList.Count);
                intParams.Add("IsZone", isZone);
                Tracker.Instance.TrackEvent(
                    "Popup Play Media Clip",
                    new Dictionary<string, string>
                    {
                        { "Name", audioGroupControl.ActiveAudioGroup.Name }
                    }, intParams);

                audioGroupController.PlayClipOnSpeakerAsync(audioGroupControl.ActiveAudioGroup, audioGroupControl.SelectedClip).Track(Tracker.Instance);
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void AudioGroupControl_OnTalkButtonStateChanged(object sender, EventArgs e)
        {
            try
            {
                AudioGroupControl audioGroupControl = (AudioGroupControl)sender;

                if(audioGroupControl.ButtonPressed)
                {
                    Dictionary<string, double> intParams = new Dictionary<string, double>();
                    int isZone = audioGroupControl.ActiveAudioGroup is Zone ? 1 : 0;

                    intParams.Add("SpeakerCount", audioGroupControl.ActiveAudioGroup.SpeakerList.Count);
                    intParams.Add("IsZone", isZone);
                    Tracker.Instance.TrackEvent(
                        "Popup Push To Talk",
                        new Dictionary<string, string>
                        {
                            { "Name", audioGroupControl.ActiveAudioGroup.Name }
                        }, intParams);

                    // BeginInvoke queues the enable on the UI thread without blocking, so the
                    // header label and meter are active only while talk is held.
                    BeginInvoke(new Action(() =>
                    {
                        label1.Enabled = true;
                        audioMeter.Enabled = true;
                    }));
                    TalkToSpeakers(audioGroupControl.ActiveAudioGroup);
                }
                else
                {
                    // Release reverses the press path: the controls are disabled, the token from
                    // TalkToSpeakers is cancelled, and the group is told to stop speaking.
                    BeginInvoke(new Action(() =>
                    {
                        label1.Enabled = false;
                        audioMeter.Enabled = false;
                    }));
                    talkCancellationTokenSource.Cancel();
                    audioGroupController.StopSpeakToSpeakersAsync(audioGroupControl.ActiveAudioGroup).Track(Tracker.Instance);
                }
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        [System.ComponentModel.Localizable(false)]
        private void AudioGroupController_OnErrorOccurred(object sender, EventArgs e)
        {
            var audioException = sender as AudioException;

            // Only this exact message is treated as a lost connection and gets the localized text
            // naming the speaker. Any other error passes its raw message to the matching rows.
            if(audioException.CaughtException.Message == "Unable to establish connection.")
            {
                HandleDisconnect(sender, e);
            }
            else
            {
                foreach(var audioGroupControl in audioGroupControls)
                {
                    var speakerList = new List<FQID>(audioGroupControl.ActiveAudioGroup.SpeakerList);

                    // For a Zone, the speaker list is read through the Zone type instead.
                    if(audioGroupControl.ActiveAudioGroup is Zone asZone)
                    {
                        speakerList = new List<FQID>(asZone.SpeakerList);
                    }

                    foreach(var speaker in speakerList)
                    {
                        // Matching uses ObjectId alone, so every row whose group holds the failing
                        // speaker shows the error; a speaker listed twice in one group reports
                        // twice.
                        if(speaker.ObjectId == audioException.SpeakerFqid.ObjectId)
                        {
                            audioGroupControl.ErrorOccured(audioException.CaughtException.Message);
                        }
                    }
                }
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void HandleDisconnect(object sender, EventArgs e)
        {
            var audioException = sender as AudioException;
            // The speaker's configuration item supplies the display name inserted into the
            // SpeakerErrorConnection resource string.
            var errorSpeaker = VideoOS.Platform.Configuration.Instance.GetItem(audioException.SpeakerFqid);

            foreach(var audioGroupControl in audioGroupControls)
            {
                var speakerList = new List<FQID>(audioGroupControl.ActiveAudioGroup.SpeakerList);

                if(audioGroupControl.ActiveAudioGroup is Zone asZone)
                {
                    speakerList = new List<FQID>(asZone.SpeakerList);
                }

                foreach(var speaker in speakerList)
                {
                    if(speaker.ObjectId == audioException.SpeakerFqid.ObjectId)
                    {
                        audioGroupControl.ErrorOccured(string.Format(Properties.Resources.SpeakerErrorConnection, errorSpeaker.Name));
                    }
                }
            }
        }

        private void InitializeAudioGroupControls(List<AudioGroup> audioGroupsIn, FQID cameraFQID)
        {
            List<AudioGroup> audioGroups = new List<AudioGroup>();
            try
            {
                // Keeps only the groups associated with the camera's ObjectId. If the lookup
                // throws, the list stays empty and no rows are added.
                audioGroups = SpeakerHelper.GetAssociatedSpeakers(audioGroupsIn, cameraFQID.ObjectId);
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackError("Exception in GetAssociatedSpeakers", ex);
            }

            // The designer size fits one 40-pixel row, so each extra group adds 40; for example, 3
            // groups make the window 80 pixels taller.
            Size = new Size(Width, Height + (40 * (audioGroups.Count() - 1)));

            for(int i = 0; i < audioGroups.Count; i++)
            {
                AudioGroupControl tempAudioGroupControl = new AudioGroupControl();

                tempAudioGroupControl.SetAudioGroup(audioGroups[i]);
                tempAudioGroupControl.OnTalkButtonStateChanged += AudioGroupControl_OnTalkButtonStateChanged;
                tempAudioGroupControl.OnPlayButtonClicked += AudioGroupControl_OnPlayButtonClicked;

                audioGroupControls.Add(tempAudioGroupControl);

                audioGroupsPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 40f));
                audioGroupsPanel.Controls.Add(tempAudioGroupControl, 0, i);
                tempAudioGroupControl.AutoSize = true;
                tempAudioGroupControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                tempAudioGroupControl.Dock = DockStyle.Fill;

                // The group is registered before its outgoing speakers are set up and its clips
                // are listed, and each of these starts for every group.
                audioGroupController.RegisterAudioGroup(audioGroups[i]);
                audioGroupController.SetUpOutgoingSpeakersAsync(audioGroups[i]).Track(Tracker.Instance);

                if(audioGroups[i] is Zone asZone)
                {
                    // A zone's clips are listed from its leader alone.
                    List<FQID> leaderFQIDs = new List<FQID>() { asZone.Leader };

                    audioGroupController.ListClipsOnSpeakersAsync(audioGroups[i], leaderFQIDs, default).ContinueWith(a =>
                    {
                        if(a.IsFaulted)
                        {
                            // The faulted task's exception wraps the real error, so the inner
                            // exception is the one tracked.
                            Tracker.Instance.TrackError("List Clips", a.Exception.InnerException);
                        }
                        else
                        {
                            tempAudioGroupControl.FillMediaClipList(a.Result);
                        }
                    });
                }
                else
                {
                    // A plain group queries its direct speakers plus the leader of each zone it
                    // holds, so clips on zone members come through their leaders.
                    List<FQID> allSpeakersAndLeaders = new List<FQID>();
                    
                    allSpeakersAndLeaders.AddRange(audioGroups[i].SpeakerList);
                    
                    foreach(Zone zone in audioGroups[i].ZoneList)
                    {
                        allSpeakersAndLeaders.Add(zone.Leader);
                    }

                    audioGroupController.ListClipsOnSpeakersAsync(audioGroups[i], allSpeakersAndLeaders, default).ContinueWith(a =>
                    {
                        if(a.IsFaulted)
                        {
                            Tracker.Instance.TrackError("List Clips", a.Exception.InnerException);
                        }
                        else
                        {
                            tempAudioGroupControl.FillMediaClipList(a.Result);
                        }
                    });
                }
            }
        }

        private void SpeakerControl_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The screen-based Cursor.Position is used instead of e.Location because every
                // header child shares these handlers and e.Location is relative to the control
                // that sent the event.
                cursorStartMovePosition = Cursor.Position;
                windowStartMoveLocation = Location;
                isMouseDown = true;
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if(isMouseDown)
                {
                    // Example: window at (100, 50) and cursor pressed at (300, 200), then the
                    // cursor moves to (310, 195); the window moves to (110, 45).
                    int x = windowStartMoveLocation.X + (Cursor.Position.X - cursorStartMovePosition.X);
                    int y = windowStartMoveLocation.Y + (Cursor.Position.Y - cursorStartMovePosition.Y);

                    Location = new Point(x, y);
                }
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerControl_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                isMouseDown = false;
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerController_OnAudioMeterChanged(object sender, VideoOS.Platform.Data.OutgoingSpeakerController.OutgoingAudioMeterEventArgs e)
        {
            try
            {
                // Meter events can arrive off the UI thread, so the value is marshalled there; a
                // value outside the ProgressBar's range throws and is caught below.
                if(InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(
                        () => { audioMeter.Value = e.OutgoingAudioMeter; }
                    ));
                }
                else
                {
                    audioMeter.Value = e.OutgoingAudioMeter;
                }
            }
            catch(Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TalkToSpeakers(AudioGroup audioGroup)
        {
            // A fresh source for each press keeps an earlier cancelled token from stopping the new
            // session.
            talkCancellationTokenSource = new CancellationTokenSource();

            audioGroupController.SpeakToSpeakersAsync(audioGroup, talkCancellationTokenSource.Token).Track(Tracker.Instance);
        }

        #region Disposable
        /// <summary>
        /// The controller is disposed whenever the form is disposed, whether or not the designer
        /// created components to manage.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                components?.Dispose();
                audioGroupController?.Dispose();

            }

            // The last talk token source is disposed whether or not disposing is true, and this
            // happens before the base form tears down its handle.
            if(talkCancellationTokenSource != null)
            {
                talkCancellationTokenSource.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the header (icon, title, talk label, meter and close button), the themed spacer
        /// panel and the group panel. The drag handlers are wired to the borderless form and to its
        /// header children, which are the window's only means of moving it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpeakerControlWindow));
            this.label1 = new Label();
            this.audioMeter = new ProgressBar();
            this.audioGroupsPanel = new TableLayoutPanel();
            this.audioGroupControl1 = new AudioGroupControl();
            this.panel1 = new Panel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.closeButton = new IconButton();
            this.pictureBox1 = new PictureBox();
            this.label2 = new Label();
            this.panel2 = new Panel();
            this.audioGroupsPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.label1.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.label1.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // audioMeter
            // 
            resources.ApplyResources(this.audioMeter, "audioMeter");
            this.audioMeter.Name = "audioMeter";
            this.audioMeter.Step = 2;
            this.audioMeter.Style = ProgressBarStyle.Continuous;
            this.audioMeter.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.audioMeter.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.audioMeter.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // audioGroupsPanel
            // 
            resources.ApplyResources(this.audioGroupsPanel, "audioGroupsPanel");
            this.audioGroupsPanel.Controls.Add(this.audioGroupControl1, 0, 0);
            this.audioGroupsPanel.Name = "audioGroupsPanel";
            // 
            // audioGroupControl1
            // 
            this.audioGroupControl1.ActiveAudioGroup = null;
            resources.ApplyResources(this.audioGroupControl1, "audioGroupControl1");
            this.audioGroupControl1.ButtonPressed = false;
            this.audioGroupControl1.Name = "audioGroupControl1";
            this.audioGroupControl1.SelectedClip = null;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = SystemColors.Control;
            this.panel1.Controls.Add(this.tableLayoutPanel2);
            this.panel1.Name = "panel1";
            this.panel1.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.panel1.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.panel1.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.audioGroupsPanel, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.tableLayoutPanel2.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.tableLayoutPanel2.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.label1, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.audioMeter, 3, 0);
            this.tableLayoutPanel3.Controls.Add(this.closeButton, 4, 0);
            this.tableLayoutPanel3.Controls.Add(this.pictureBox1, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.label2, 1, 0);
            this.tableLayoutPanel3.GrowStyle = TableLayoutPanelGrowStyle.AddColumns;
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.tableLayoutPanel3.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.tableLayoutPanel3.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.BackColor = Color.FromArgb(229, 229, 229);
            this.closeButton.Cursor = Cursors.Hand;
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.closeButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.closeButton.ForeColor = Color.Transparent;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new EventHandler(this.CloseButton_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.pictureBox1.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.pictureBox1.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.label2.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.label2.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // SpeakerControlWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SpeakerControlWindow";
            this.ShowInTaskbar = false;
            this.MouseDown += new MouseEventHandler(this.SpeakerControl_MouseDown);
            this.MouseMove += new MouseEventHandler(this.SpeakerControl_MouseMove);
            this.MouseUp += new MouseEventHandler(this.SpeakerControl_MouseUp);
            this.audioGroupsPanel.ResumeLayout(false);
            this.audioGroupsPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

    }
}
