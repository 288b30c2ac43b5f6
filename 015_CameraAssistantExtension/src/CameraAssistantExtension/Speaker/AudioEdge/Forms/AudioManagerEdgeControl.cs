using System;
using Telvonex.ApplicationTracking;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using Telvonex.OptimizerCommon.Persistence.Stores.CommonAudioConfig;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.Speaker.AudioEdge.AudioTreeView;
using CameraAssistantExtension.Speaker.AudioEdge.Forms.SelectedZone;
using CameraAssistantExtension.Speaker.Common.Base;
using VideoOS.Platform;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    /// <summary>
    /// The speaker manager in Audio Edge mode: the audio sites the VMS speakers lead, read through
    /// the devices' audio site API, next to the selected zone. A zone that can be paged shows its
    /// cameras and media clips; one without a paging source shows why and offers the paging setup.
    /// </summary>
    internal class AudioManagerEdgeControl : UserControl
    {
        private readonly IAudioEdgeZoneService zoneService = new AudioEdgeZoneService();
        private readonly AudioEdgeTreeViewControl audioEdgeTreeViewControl = new AudioEdgeTreeViewControl { Dock = DockStyle.Fill };
        private readonly SelectedZoneControl selectedZoneControl = new SelectedZoneControl { Dock = DockStyle.Fill, Visible = false };
        private readonly AudioEdgeSelectedZoneErrorControl errorControl = new AudioEdgeSelectedZoneErrorControl { Dock = DockStyle.Fill, Visible = false };
        private readonly LinkLabel modeChangeLinkLabel = new LinkLabel { AutoSize = true, Text = Resources.ChangeAudioManagementMode, Anchor = AnchorStyles.Right };
        private readonly Button refreshButton = new Button { AutoSize = true, Text = Resources.Refresh, Anchor = AnchorStyles.Left };

        public AudioManagerEdgeControl()
        {
            var splitContainer = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 254 };
            splitContainer.Panel1.Controls.Add(audioEdgeTreeViewControl);
            splitContainer.Panel2.Controls.Add(selectedZoneControl);
            splitContainer.Panel2.Controls.Add(errorControl);

            var toolbar = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            toolbar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            toolbar.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            toolbar.Controls.Add(refreshButton, 0, 0);
            toolbar.Controls.Add(modeChangeLinkLabel, 1, 0);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 2 };
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            layout.Controls.Add(toolbar, 0, 0);
            layout.Controls.Add(splitContainer, 0, 1);
            Controls.Add(layout);
            Dock = DockStyle.Fill;

            audioEdgeTreeViewControl.OnNodeSelected += AudioEdgeTreeView_AfterSelect;
            errorControl.OnSetupPagingForZoneSuccess += ErrorControl_OnSetupPagingForZoneSuccess;
            modeChangeLinkLabel.LinkClicked += ModeChangeLinkLabel_LinkClicked;
            refreshButton.Click += (s, e) => RefreshAsync().Track(Tracker.Instance, "Refresh Audio Edge Sites");

            RefreshAsync().Track(Tracker.Instance, "Refresh Audio Edge Sites");
        }

        /// <summary>
        /// Raised when the user asks to change the audio management mode; the args carry this mode.
        /// </summary>
        public event EventHandler<AudioManagementModeRequestArgs> OnAudioManagementModeRequest;

        /// <summary>
        /// The VMS speakers of this manufacturer, with their details, lead the sites that are read.
        /// </summary>
        private async Task RefreshAsync()
        {
            audioEdgeTreeViewControl.ResetTreeView();
            selectedZoneControl.Hide();
            errorControl.Hide();

            await audioEdgeTreeViewControl.LoadTreeViewAsync(await FindSpeakersAsync());
        }

        /// <summary>
        /// The VMS speakers with their details, each known by its speaker item: the audio site service
        /// reads a speaker's state and zone ids from the FQID in UserData and its Id.
        /// </summary>
        internal static async Task<List<Device>> FindSpeakersAsync()
        {
            var devices = await Task.Run(() => new DeviceFinder(true).FindAll("/").Where(d => d.DeviceType == DeviceType.Speaker).ToList());
            await Task.WhenAll(devices.Select(d => d.RequestDeviceDetailsAsync()));
            return devices
                .Select(d => (Device: d, Speaker: Configuration.Instance.GetItem(new Guid(d.Id), Kind.Hardware)?.GetChildren().FirstOrDefault(c => c.FQID.Kind == Kind.Speaker)))
                .Where(s => s.Speaker != null)
                .Select(s => new Device(s.Device.Name, s.Speaker.FQID.ObjectId.ToString(), s.Device.DeviceType, s.Device.Host, s.Device.RecordingServerHost, s.Device.Model,
                    s.Device.FirmwareVersion, s.Device.SerialNumber, s.Device.UserName, s.Device.Password, s.Device.HttpPort, s.Device.HttpsPort,
                    s.Device.ParentFolder, s.Device.RelatedFolders, s.Device.SecurityOptions, s.Speaker.FQID, null, true))
                .ToList();
        }

        private void ShowZone(AudioEdgeZone zone, AudioSiteItem site)
        {
            if (zoneService.HasPagingSource(zone) && zoneService.IsAvailable(zone))
            {
                errorControl.Hide();
                selectedZoneControl.Init(zone);
                selectedZoneControl.Show();
            }
            else
            {
                selectedZoneControl.Hide();
                errorControl.Init(audioEdgeTreeViewControl.DeviceList, zone, site);
                errorControl.Show();
            }
        }

        private void AudioEdgeTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node is AudioEdgeTreeNode node && node.Zone != null)
            {
                ShowZone(node.Zone, node.Site);
            }
            else
            {
                selectedZoneControl.Hide();
                errorControl.Hide();
            }
        }

        /// <summary>
        /// Raised off the UI thread; the zone is shown again only if it is still the one selected.
        /// </summary>
        private void ErrorControl_OnSetupPagingForZoneSuccess(object sender, PagingSourceZoneEventArgs e)
        {
            BeginInvoke(new Action(() =>
            {
                try
                {
                    if (audioEdgeTreeViewControl.TryUpdateZoneAfterPagingSetup(e.Zone))
                    {
                        ShowZone(e.Zone, e.Site);
                    }
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            }));
        }

        private void ModeChangeLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                OnAudioManagementModeRequest?.Invoke(this, new AudioManagementModeRequestArgs(AudioManagementMode.Edge));
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, "Switch Mode Confirm Failed");
            }
        }

        /// <summary>
        /// The site and zone whose paging source was just set up.
        /// </summary>
        public class PagingSourceZoneEventArgs : EventArgs
        {
            public PagingSourceZoneEventArgs(AudioSiteItem site, AudioEdgeZone zone)
            {
                Site = site;
                Zone = zone;
            }

            public AudioSiteItem Site { get; }

            public AudioEdgeZone Zone { get; }
        }
    }
}
