/*
 * A side-panel control that lets the user pick an audio group (a speaker set or a zone), talk to
 * it with push-to-talk and play stored media clips on it. SetAudioConfiguration supplies the
 * groups, and InitControls sorts and binds them, restoring the last selection from the client-side
 * configuration before it attaches the selection handler. Each new selection is saved and passed
 * to SetupNewActiveAudioGroup, which registers the group with the shared controller and lists its
 * clips asynchronously, restoring the clip last chosen for that group. Controller events drive the
 * audio meter and the error label, marshalled onto the UI thread with BeginInvoke. A platform
 * theme-changed receiver recolors the link label and is unregistered in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms.Integration;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.UI.TelvonexExtensions;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.Client.Config;
using CameraAssistantExtension.Speaker.Common;
using CameraAssistantExtension.Speaker.Common.Config;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using WinForm = System.Windows.Forms;
using XPCombo = Telvonex.OptimizerCommon.UI.Wpf.XProtectComboBox;

namespace CameraAssistantExtension.Speaker.Client.Forms
{
    public class SpeakerSidePanelPluginUserControl : WinForm.UserControl
    {
        /// <summary>
        /// Tag value put on errorLabel in the constructor, next to its custom fore color;
        /// Localizable(false) marks the literal as text that is not to be translated.
        /// </summary>
        [Localizable(false)]
        private readonly string noTheme = "DoNotThemeMe";
        /// <summary>
        /// Single controller shared by talk, play and clip listing; the constructor subscribes to
        /// its meter and error events.
        /// </summary>
        private readonly AudioGroupController controller = new AudioGroupController();
        /// <summary>
        /// Set by InitControls and by the combo selection handler, and read by the talk, play,
        /// clip-listing and error handlers.
        /// </summary>
        private AudioGroup activeAudioGroup;
        private WinForm.ToolTip errorToolTip;
        /// <summary>
        /// Replaced on each TalkButton mouse-down and cancelled on mouse-up.
        /// </summary>
        private CancellationTokenSource talkCancellationTokenSource;
        /// <summary>
        /// Cancelled and replaced at the start of each clip listing, so a listing that is still
        /// running for a previous group is cancelled.
        /// </summary>
        private CancellationTokenSource listClipsOnSpeakersCancellationTokenSource;
        /// <summary>
        /// Token returned by RegisterReceiver, kept so Dispose can unregister the theme handler.
        /// </summary>
        private object themeChangedReceiver;
        /// <summary>
        /// Replaced by a name-sorted copy in InitControls and handed to the advanced picker dialog.
        /// </summary>
        private List<AudioGroup> speakerList = new List<AudioGroup>();
        private IContainer components = null;
        private WinForm.ProgressBar AudioMeter;
        private WinForm.TableLayoutPanel audioGroupPanel;
        private WinForm.ToolTip toolTip1;
        private IconButton TalkButton;
        private WinForm.Label label1;
        private WinForm.Label microphoneLabel;
        private WinForm.Label mediaClipLabel;
        private WinForm.LinkLabel linkLabel1;
        private WinForm.Label errorLabel;
        private IconButton PlayButton;
        private ElementHost elementHost1;
        private XPCombo AudioComboBox;
        private ElementHost elementHost2;
        private XPCombo mediaComboBox;

        public SpeakerSidePanelPluginUserControl()
        {
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            InitializeComponent();
            errorToolTip = new WinForm.ToolTip();
            // Only PlayButton takes the theme background here, overriding the designer's gray;
            // TalkButton keeps the designer color.
            PlayButton.BackColor = VideoOS.Platform.ClientControl.Instance.Theme.BackgroundColor;

            linkLabel1.LinkColor = ClientControl.Instance.Theme.TextColor;
            linkLabel1.ForeColor = ClientControl.Instance.Theme.TextColor;
            errorLabel.ForeColor = DraraDex.Yellow4;
            errorLabel.Tag = noTheme;

            controller.OnAudioMeterChanged += SpeakerController_OnAudioMeterChanged;
            controller.OnErrorOccurred += SpeakerController_OnErrorOccurred;

            // Register for ThemeChanged event
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        /// <summary>
        /// Compares the horizontal DPI, truncated to an int, with 96; for example 120 DPI (125%
        /// scaling) gives false. Vertical DPI is not checked.
        /// </summary>
        public bool IsCorrectDpi
        {
            // 96 indicates 100% scaling
            get
            {
                using (var g = CreateGraphics())
                {
                    var dpiX = (int)g.DpiX;
                    return dpiX == 96;
                }
            }
        }

        /// <summary>
        /// Once InitControls has attached AudioComboBox_SelectedValueChanged, setting the item here
        /// also saves it and sets the group up.
        /// </summary>
        public void SelectAudioGroup(AudioGroup audioGroup)
        {
            AudioComboBox.SelectedItem = audioGroup;
        }

        /// <summary>
        /// Stores the list and rebuilds the combo box and the selection from it.
        /// </summary>
        public void SetAudioConfiguration(List<AudioGroup> speakerList)
        {
            this.speakerList = speakerList;
            InitControls();
        }

        /// <summary>
        /// Disposes the designer components and both cancellation sources, and unregisters the
        /// theme receiver with the token kept by the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                talkCancellationTokenSource?.Dispose();
                listClipsOnSpeakersCancellationTokenSource?.Dispose();
                VideoOS.Platform.EnvironmentManager.Instance?.UnRegisterReceiver(themeChangedReceiver);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Loads the configuration on every change, records the new group's id and saves it before
        /// setting the group up.
        /// </summary>
        private void AudioComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            var clientConfigService = new AudioClientSideConfigurationService();
            var clientConfiguration = clientConfigService.Load();
            activeAudioGroup = AudioComboBox.SelectedItem as AudioGroup;
            if (activeAudioGroup is Zone)
            {
                // Zones are keyed by IdGuid and other groups by the object id of their FQID, the
                // same keys that InitControls and the clip handlers use.
                clientConfiguration.LastSelectedAudioGroupId = (activeAudioGroup as Zone).IdGuid;
            }
            else
            {
                clientConfiguration.LastSelectedAudioGroupId = activeAudioGroup.Id.ObjectId;
            }
            clientConfigService.Save(clientConfiguration);
            SetupNewActiveAudioGroup(activeAudioGroup);
        }

        private void InitControls()
        {
            var clientConfigService = new AudioClientSideConfigurationService();
            var clientConfiguration = clientConfigService.Load();
            AudioGroup lastSelected = null;
            AudioComboBox.SelectedIndex = 0;

            // Finds the group whose id matches the saved LastSelectedAudioGroupId and stops at the
            // first match.
            foreach (var audioGroup in speakerList)
            {
                var speakerCommunicationService = new CameraAssistantExtension.Speaker.Client.SpeakerCommunication.SpeakerCommunicationService();
                Guid id = audioGroup is Zone ? (audioGroup as Zone).IdGuid : audioGroup.Id.ObjectId;
                if (id == clientConfiguration.LastSelectedAudioGroupId)
                {
                    lastSelected = audioGroup;
                    break;
                }
            }
            // The combo box shows groups in name order because the list is sorted before binding.
            speakerList = speakerList.OrderBy(x => x.Name).ToList();
            AudioComboBox.DataSource = speakerList;
            AudioComboBox.DisplayMember = "Name";
            if (lastSelected != null)
            {
                // The saved group is found again among the bound items by name; if two groups
                // share that name, the first one in sorted order is selected.
                lastSelected = AudioComboBox.Items.Cast<AudioGroup>().Where(item =>
                {
                    if (item.Name == lastSelected.Name)
                    {
                        return true;
                    }
                    else
                        return false;
                }).FirstOrDefault();
                if (lastSelected != null)
                {
                    AudioComboBox.SelectedItem = lastSelected;
                }
            }
            // The restored group, or the default selection, is set up directly because the change
            // handler is not attached yet.
            activeAudioGroup = AudioComboBox.SelectedItem as AudioGroup;
            SetupNewActiveAudioGroup(activeAudioGroup);
            // Attaching the handler last keeps the binding and restore above from saving anything.
            AudioComboBox.SelectedValueChanged += AudioComboBox_SelectedValueChanged;
        }

        /// <summary>
        /// Hides any error, then lets the user search all groups in a dialog; Cancel leaves the
        /// selection unchanged.
        /// </summary>
        private void LinkLabel1_LinkClicked(object sender, WinForm.LinkLabelLinkClickedEventArgs e)
        {
            ToggleError();
            try
            {
                Tracker.Instance.TrackEvent("SidePanel Search Speakers");

                var sidePanelAdvancedPicker = new SidePanelAdvancedPicker();
                sidePanelAdvancedPicker.PopulateList(speakerList);

                if (sidePanelAdvancedPicker.ShowDialog() != WinForm.DialogResult.OK)
                {
                    return;
                }
                AudioGroup audioGroup = sidePanelAdvancedPicker.SelectedAudioGroup;
                // Zones match on name plus leader object id and other groups match on object id,
                // never across the two kinds. Each match is assigned in turn, so the last match
                // stays selected.
                AudioComboBox.Items.Cast<AudioGroup>().ToList().ForEach(item =>
                {
                    if (audioGroup is Zone newZone)
                    {
                        if (item is Zone itemZone)
                        {
                            if (newZone.Name == itemZone.Name &&
                                newZone.Leader.ObjectId == itemZone.Leader.ObjectId)
                            {
                                AudioComboBox.SelectedItem = item;
                            }
                        }
                    }
                    else
                    {
                        if (!(item is Zone))
                        {
                            if (item.Id.ObjectId == audioGroup.Id.ObjectId)
                            {
                                AudioComboBox.SelectedItem = item;
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures are tracked only, with nothing shown to the user.
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Remembers the chosen clip name per group, adding or overwriting the entry under the same
        /// id scheme as the group selection.
        /// </summary>
        private void MediaComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var clientConfigService = new AudioClientSideConfigurationService();
                var clientConfiguration = clientConfigService.Load();

                Guid id = activeAudioGroup is Zone ? (activeAudioGroup as Zone).IdGuid : activeAudioGroup.Id.ObjectId;
                if (clientConfiguration.LastSelectedMediaClips.ContainsKey(id))
                {
                    // A null selection throws NullReferenceException on .Name, which ends in the
                    // catch below.
                    clientConfiguration.LastSelectedMediaClips[id] = ((MediaClip)mediaComboBox.SelectedItem).Name;
                }
                else
                {
                    clientConfiguration.LastSelectedMediaClips.Add(id, ((MediaClip)mediaComboBox.SelectedItem).Name);
                }
                clientConfigService.Save(clientConfiguration);
            }
            catch (Exception ex)
            {
                // Exceptions are tracked only while the application is logged on.
                if (EnvironmentManager.Instance.ApplicationLoggedOn)
                {
                    Tracker.Instance.TrackException(ex);
                }
            }

        }

        private void PlayButton_Click(object sender, EventArgs e)
        {
            ToggleError();
            Dictionary<string, double> data = new Dictionary<string, double>();
            // Tracking data holds the speaker count and a 1/0 zone flag; for example a plain group
            // of 3 speakers sends SpeakerCount 3 and IsZone 0.
            var isZone = activeAudioGroup is Zone ? 1 : 0;
            data.Add("SpeakerCount", activeAudioGroup.SpeakerList.Count);
            data.Add("IsZone", isZone);
            Tracker.Instance.TrackEvent("SidePanel Play Media Clip", new Dictionary<string, string> { { "Name", activeAudioGroup.Name } }, data);

            if (mediaComboBox.SelectedItem != null)
            {
                // The play task goes to Track instead of being awaited, so the click returns
                // immediately.
                controller.PlayClipOnSpeakerAsync(activeAudioGroup, mediaComboBox.SelectedItem as MediaClip).Track(Tracker.Instance);
            }
        }

        /// <summary>
        /// Runs in order: cancel any older listing, prepare the outgoing speakers, read the
        /// remembered clip for the group, then list clips and bind them on the UI thread.
        /// </summary>
        private async Task SetUpMediaComboBoxAsync()
        {
            listClipsOnSpeakersCancellationTokenSource?.Cancel();
            listClipsOnSpeakersCancellationTokenSource = new CancellationTokenSource();

            await controller.SetUpOutgoingSpeakersAsync(activeAudioGroup);

            var clientConfigService = new AudioClientSideConfigurationService();
            var clientConfiguration = clientConfigService.Load();

            string lastSelectedMediaClip = null;
            var speakers = new List<FQID>();
            AudioGroup audioGroup = activeAudioGroup;
            Guid id;
            // A zone is queried through its leader only; any other group is queried through its
            // own speakers plus the leader of each of its zones.
            if (audioGroup is Zone zone)
            {
                id = zone.IdGuid;
                speakers = new List<FQID> { zone.Leader };
            }
            else
            {
                id = activeAudioGroup.Id.ObjectId;
                speakers.AddRange(activeAudioGroup.SpeakerList);
                foreach (var z in activeAudioGroup.ZoneList)
                {
                    speakers.Add(z.Leader);
                }
            }
            if (clientConfiguration.LastSelectedMediaClips.ContainsKey(id))
            {
                lastSelectedMediaClip = clientConfiguration.LastSelectedMediaClips[id];
            }

            // Both awaits can finish after the control is closed, so the listing is skipped when
            // it has been disposed.
            if (IsDisposed)
            {
                return;
            }

            // Awaiting the ContinueWith means this method completes when the continuation ends,
            // and not when the BeginInvoke delegate inside it runs.
            await controller.ListClipsOnSpeakersAsync(activeAudioGroup, speakers, listClipsOnSpeakersCancellationTokenSource.Token)
                .ContinueWith(task =>
                {
                    // On a fault or a cancellation the combo box stays empty, and
                    // SetupNewActiveAudioGroup still re-enables the controls.
                    if (task.IsFaulted)
                    {
                        Tracker.Instance.TrackError("List Clips", task.Exception.InnerException);
                        return;
                    }
                    if (task.IsCanceled)
                    {
                        Log.Info("ListClipsOnSpeakersAsync was cancelled");
                        return;
                    }

                    var mediaClips = task.Result;

                    // The continuation touches controls only through BeginInvoke, and drops the
                    // results when no window handle exists.
                    if (this.IsHandleCreated)
                    {
                        this.BeginInvoke(new System.Action(() =>
                        {
                            mediaComboBox.DataSource = mediaClips;
                            // The first clip is the default; it stays selected when no clip
                            // carries the remembered name.
                            mediaComboBox.SelectedIndex = 0;

                            if (lastSelectedMediaClip != null)
                            {
                                var result = mediaComboBox.Items.Cast<MediaClip>()
                                    .Where(clip =>
                                    {
                                        //Zone related
                                        if (clientConfiguration.LastSelectedMediaClips
                                            .ContainsKey(activeAudioGroup is Zone ?
                                                (activeAudioGroup as Zone).IdGuid : activeAudioGroup.Id.ObjectId))
                                        {
                                            if (clip.Name == clientConfiguration.LastSelectedMediaClips[
                                                activeAudioGroup is Zone ?
                                                    (activeAudioGroup as Zone).IdGuid : activeAudioGroup.Id.ObjectId])
                                            {
                                                return true;
                                            }
                                        }
                                        return false;
                                    })
                                    .FirstOrDefault();
                                if (result != null)
                                {
                                    mediaComboBox.SelectedItem = result;
                                }
                            }
                        }));
                    }
                });
        }

        /// <summary>
        /// Clears and disables the clip controls first, so clips of the previous group are never
        /// offered; with a null group they stay disabled.
        /// </summary>
        private void SetupNewActiveAudioGroup(AudioGroup audioGroup)
        {
            mediaComboBox.Enabled = false;
            mediaComboBox.DataSource = new List<string>(); // was leaving clips from previously selected speaker
            PlayButton.Enabled = false;
            if (audioGroup != null)
            {
                controller.RegisterAudioGroup(audioGroup);
                // The continuation runs on the UI context whenever the setup task ends, whether it
                // succeeded, failed or was cancelled, and re-enables the controls.
                SetUpMediaComboBoxAsync().ContinueWith(_ =>
                {
                    mediaComboBox.Enabled = true; // disabled while listing, enabled by default
                    PlayButton.Enabled = true;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Only the direct assignment runs inside the try; the invoked delegate runs later on the
        /// UI thread. ProgressBar throws for values outside its Minimum–Maximum range.
        /// </summary>
        private void SpeakerController_OnAudioMeterChanged(object sender, OutgoingSpeakerController.OutgoingAudioMeterEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke((WinForm.MethodInvoker)delegate
                    {
                        AudioMeter.Value = e.OutgoingAudioMeter;
                    });
                }
                else
                {
                    AudioMeter.Value = e.OutgoingAudioMeter;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SpeakerController_OnErrorOccurred(object sender, EventArgs e)
        {
            // The controller passes the AudioException itself as the sender, not inside the event
            // args.
            var audioException = sender as AudioException;
            if (audioException != null)
            {
                // Only outgoing-audio errors for a speaker in the active group's SpeakerList are
                // shown; all others are ignored.
                if (audioException.Error == ErrorTypes.OutgoingAudioError && activeAudioGroup.SpeakerList.Any(s => s.ObjectId == audioException.SpeakerFqid.ObjectId))
                {
                    try
                    {
                        ToggleError(audioException);
                    }
                    catch (Exception ex)
                    {
                        Tracker.Instance.TrackException(ex);
                    }
                }
            }
        }

        private void TalkButton_MouseDown(object sender, WinForm.MouseEventArgs e)
        {
            ToggleError();
            // Without an active group or speaker list, the press only hides the error.
            if (activeAudioGroup?.SpeakerList != null)
            {
                Dictionary<string, double> data = new Dictionary<string, double>();
                var isZone = activeAudioGroup is Zone ? 1 : 0;
                data.Add("SpeakerCount", activeAudioGroup.SpeakerList.Count);
                data.Add("IsZone", isZone);
                Tracker.Instance.TrackEvent("SidePanel Push To Talk", new Dictionary<string, string> { { "Name", activeAudioGroup.Name } }, data);

                this.BeginInvoke(new System.Action(() =>
                {
                    microphoneLabel.Enabled = true;
                    AudioMeter.Enabled = true;
                }));
                // A fresh token for each press, cancelled by TalkButton_MouseUp.
                talkCancellationTokenSource = new CancellationTokenSource();
                controller.SpeakToSpeakersAsync(activeAudioGroup, talkCancellationTokenSource.Token).Track(Tracker.Instance);
            }
        }

        /// <summary>
        /// Also runs after a press that started nothing; the null-conditional covers a release with
        /// no earlier press.
        /// </summary>
        private void TalkButton_MouseUp(object sender, WinForm.MouseEventArgs e)
        {
            this.BeginInvoke(new System.Action(() =>
                {
                    microphoneLabel.Enabled = false;
                    AudioMeter.Enabled = false;
                }));
            talkCancellationTokenSource?.Cancel();
            // The token is cancelled before the controller is asked to stop the group.
            controller?.StopSpeakToSpeakersAsync(activeAudioGroup).Track(Tracker.Instance);
        }

        /// <summary>
        /// With an exception it sets the tooltip to the exception's message and shows the label,
        /// both through BeginInvoke and only when a handle exists. Without one it hides the label
        /// directly, so callers must be on the UI thread.
        /// </summary>
        private void ToggleError(AudioException audioException = null)
        {
            if (audioException != null)
            {
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new System.Action(() => errorToolTip.SetToolTip(errorLabel, audioException.CaughtException.Message)));
                    this.BeginInvoke(new System.Action(() =>
                    {
                        errorLabel.Show();
                    }));
                }
            }
            else
            {
                errorLabel.Hide();
            }
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            // Dark themes get the light Control color and other themes ControlText; the receiver
            // returns null as its result.
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                linkLabel1.LinkColor = System.Drawing.SystemColors.Control;
                linkLabel1.ForeColor = System.Drawing.SystemColors.Control;
            }
            else
            {
                linkLabel1.LinkColor = System.Drawing.SystemColors.ControlText;
                linkLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
            }
            return null;
        }

        /// <summary>
        /// Designer layout: creates the controls, places them in audioGroupPanel by (column, row)
        /// and wires the button and clip handlers. AudioComboBox's selection handler is wired later
        /// in InitControls, while the clip handler is wired here and is active from the start.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(SpeakerSidePanelPluginUserControl));
            AudioMeter = new WinForm.ProgressBar();
            audioGroupPanel = new WinForm.TableLayoutPanel();
            label1 = new WinForm.Label();
            linkLabel1 = new WinForm.LinkLabel();
            errorLabel = new WinForm.Label();
            microphoneLabel = new WinForm.Label();
            TalkButton = new IconButton();
            mediaClipLabel = new WinForm.Label();
            PlayButton = new IconButton();
            elementHost1 = new ElementHost();
            AudioComboBox = new XPCombo();
            elementHost2 = new ElementHost();
            mediaComboBox = new XPCombo();
            toolTip1 = new WinForm.ToolTip(components);
            audioGroupPanel.SuspendLayout();
            SuspendLayout();
            // 
            // AudioMeter
            // 
            audioGroupPanel.SetColumnSpan(AudioMeter, 2);
            resources.ApplyResources(AudioMeter, "AudioMeter");
            AudioMeter.Name = "AudioMeter";
            toolTip1.SetToolTip(AudioMeter, resources.GetString("AudioMeter.ToolTip"));
            // 
            // audioGroupPanel
            // 
            resources.ApplyResources(audioGroupPanel, "audioGroupPanel");
            audioGroupPanel.Controls.Add(label1, 1, 0);
            audioGroupPanel.Controls.Add(linkLabel1, 2, 0);
            audioGroupPanel.Controls.Add(errorLabel, 0, 1);
            audioGroupPanel.Controls.Add(microphoneLabel, 1, 2);
            audioGroupPanel.Controls.Add(AudioMeter, 1, 3);
            audioGroupPanel.Controls.Add(TalkButton, 4, 2);
            audioGroupPanel.Controls.Add(mediaClipLabel, 1, 4);
            audioGroupPanel.Controls.Add(PlayButton, 4, 4);
            audioGroupPanel.Controls.Add(elementHost1, 1, 1);
            audioGroupPanel.Controls.Add(elementHost2, 1, 5);
            audioGroupPanel.Name = "audioGroupPanel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // linkLabel1
            // 
            resources.ApplyResources(linkLabel1, "linkLabel1");
            linkLabel1.LinkColor = System.Drawing.SystemColors.ControlText;
            linkLabel1.Name = "linkLabel1";
            linkLabel1.TabStop = true;
            linkLabel1.LinkClicked += LinkLabel1_LinkClicked;
            // 
            // errorLabel
            // 
            resources.ApplyResources(errorLabel, "errorLabel");
            errorLabel.BackColor = System.Drawing.Color.Transparent;
            errorLabel.ForeColor = System.Drawing.Color.White;
            errorLabel.Name = "errorLabel";
            // 
            // microphoneLabel
            // 
            resources.ApplyResources(microphoneLabel, "microphoneLabel");
            audioGroupPanel.SetColumnSpan(microphoneLabel, 2);
            microphoneLabel.Name = "microphoneLabel";
            // 
            // TalkButton
            // 
            resources.ApplyResources(TalkButton, "TalkButton");
            TalkButton.BackColor = System.Drawing.Color.FromArgb(229, 229, 229);
            TalkButton.Cursor = WinForm.Cursors.Hand;
            TalkButton.FlatAppearance.BorderSize = 0;
            TalkButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            TalkButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            TalkButton.Image = Resources.Mic_24x24;
            TalkButton.Name = "TalkButton";
            audioGroupPanel.SetRowSpan(TalkButton, 2);
            toolTip1.SetToolTip(TalkButton, resources.GetString("TalkButton.ToolTip"));
            TalkButton.UseVisualStyleBackColor = false;
            TalkButton.MouseDown += TalkButton_MouseDown;
            TalkButton.MouseUp += TalkButton_MouseUp;
            // 
            // mediaClipLabel
            // 
            resources.ApplyResources(mediaClipLabel, "mediaClipLabel");
            audioGroupPanel.SetColumnSpan(mediaClipLabel, 2);
            mediaClipLabel.Name = "mediaClipLabel";
            // 
            // PlayButton
            // 
            resources.ApplyResources(PlayButton, "PlayButton");
            PlayButton.BackColor = System.Drawing.Color.FromArgb(229, 229, 229);
            PlayButton.Cursor = WinForm.Cursors.Hand;
            PlayButton.FlatAppearance.BorderSize = 0;
            PlayButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            PlayButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            PlayButton.Image = Resources.Play_24x24;
            PlayButton.Name = "PlayButton";
            audioGroupPanel.SetRowSpan(PlayButton, 2);
            toolTip1.SetToolTip(PlayButton, resources.GetString("PlayButton.ToolTip"));
            PlayButton.UseVisualStyleBackColor = false;
            PlayButton.Click += PlayButton_Click;
            // 
            // elementHost1
            // 
            resources.ApplyResources(elementHost1, "elementHost1");
            audioGroupPanel.SetColumnSpan(elementHost1, 2);
            elementHost1.Name = "elementHost1";
            elementHost1.Child = AudioComboBox;
            // 
            // elementHost2
            // 
            resources.ApplyResources(elementHost2, "elementHost2");
            audioGroupPanel.SetColumnSpan(elementHost2, 2);
            elementHost2.Name = "elementHost2";
            elementHost2.Child = mediaComboBox;
            mediaComboBox.SelectedIndexChanged += MediaComboBox_SelectedIndexChanged;
            // 
            // SpeakerSidePanelPluginUserControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = WinForm.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Control;
            Controls.Add(audioGroupPanel);
            Name = "SpeakerSidePanelPluginUserControl";
            audioGroupPanel.ResumeLayout(false);
            audioGroupPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
