/*
 * Shows what is missing for paging in the selected audio edge zone and lets the user start paging
 * setup for it. Init stores the devices, zone and site and picks a display state. A click starts
 * SetupPagingSourcesAsync and keeps its task per zone id, so returning to a zone mid-setup shows
 * it as running. Setups wait on one semaphore and run one at a time. Success raises
 * OnSetupPagingForZoneSuccess, and failure redraws the control only if that zone is still shown.
 */
using Telvonex.OptimizerCommon.Services.SpeakerManager.Edge;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Persistence.Stores.AudioEdgeConfig;
using static CameraAssistantExtension.Speaker.AudioEdge.Forms.AudioManagerEdgeControl;

namespace CameraAssistantExtension.Speaker.AudioEdge.Forms
{
    internal partial class AudioEdgeSelectedZoneErrorControl : UserControl
    {
        private readonly AudioSiteApi.IAudioSiteApiService service;
        private readonly IAudioEdgeZoneService zoneService;
        /// <summary>
        /// A count of one lets only one paging setup talk to the site at a time. Dispose disposes
        /// this semaphore, which is why the release step checks IsDisposed.
        /// </summary>
        private readonly SemaphoreSlim setupPagingSemaphore = new SemaphoreSlim(1);
        private IList<Device> deviceList;
        private AudioSiteItem activeSite;
        private AudioEdgeZone activeZone;
        [System.ComponentModel.Localizable(false)]
        private readonly string http = "http://";
        /// <summary>
        /// Holds the latest setup task per zone id; Init reads its status to tell whether a zone's
        /// setup is still going.
        /// </summary>
        private Dictionary<string, Task> taskQueue = new Dictionary<string, Task>();

        public event EventHandler<PagingSourceZoneEventArgs> OnSetupPagingForZoneSuccess;

        public AudioEdgeSelectedZoneErrorControl()
        {
            InitializeComponent();
            service = new AudioSiteApi.AudioSiteApiService();
            zoneService = new AudioEdgeZoneService();
            messageUserControl.MaximumSize = new System.Drawing.Size(450, int.MaxValue);
        }

        public void Init(IList<Device> devices, AudioEdgeZone zone, AudioSiteItem site)
        {
            deviceList = devices;
            activeSite = site;
            activeZone = zone;

            if (!zoneService.HasPagingSource(zone))
            {
                // Sites at or below the maximum version get setup, so a site equal to the limit
                // still qualifies; any higher version shows the not-allowed message.
                if (activeSite.Version <= Version.Parse(Definitions.MaxApiVersionForPagingSetup))
                {
                    if (taskQueue.TryGetValue(zone.Id, out var task))
                    {
                        // A suspended async method reports WaitingForActivation, so both that
                        // status and Running mean setup is in progress. Completed, faulted or
                        // cancelled tasks offer setup again.
                        switch (task.Status)
                        {
                            case TaskStatus.WaitingForActivation:
                            case TaskStatus.Running:
                                SetUI(AudioEdgeZoneState.SetupRunning);
                                break;

                            default:
                                SetUI(AudioEdgeZoneState.SetupReady);
                                break;
                        }
                    }
                    else
                    {
                        SetUI(AudioEdgeZoneState.SetupReady);
                    }
                }
                else
                {
                    SetUI(AudioEdgeZoneState.SetupNotAllowed);
                }
            }
            else if (!zoneService.IsAvailable(zone))
            {
                // The zone has a paging source but is unavailable, so the button is hidden and the
                // message names the intermediary device's IP with an http link built from it. An
                // available zone that has a paging source changes nothing here.
                BtnSetupPaging.Visible = false;
                string intermediaryIp = zoneService.GetIntermediaryAudioDeviceIp(zone);

                messageUserControl.SetText(
                    string.Format(
                        Properties.Resources.AudioEdgeZoneIntermediaryDeviceMissing,
                        intermediaryIp
                    ),
                    new List<string>() { http + intermediaryIp }
                );
            }
        }

        /// <summary>
        /// Takes site and zone as arguments rather than reading the fields, because Init may switch
        /// the control to another zone while this method awaits.
        /// </summary>
        private async Task SetupPagingSourcesAsync(AudioSiteItem site, AudioEdgeZone zone)
        {
            // Shows the running state before waiting, so a click queued behind another setup shows
            // progress at once.
            SetUI(AudioEdgeZoneState.SetupRunning);
            await setupPagingSemaphore.WaitAsync();
            Tracker.Instance.TrackEvent("Started Paging Setup");
            try
            {
                bool success = await service.SetupPagingSourceForZoneAsync(deviceList, site, zone);
                if (success)
                {
                    OnSetupPagingForZoneSuccess?.Invoke(this, new PagingSourceZoneEventArgs(site, zone));
                }
                else
                {
                    // Compared by reference: if Init has since shown another zone, this zone's
                    // failure is not drawn over it.
                    if (activeZone == zone)
                        SetUI(AudioEdgeZoneState.SetupFailed);
                }
            }
            catch (Exception ex)
            {
                // Errors are recorded and shown as a failure if the same zone is still active.
                Tracker.Instance.TrackError("Setting Up Paging Sources Failed", ex);
                if (activeZone == zone)
                    SetUI(AudioEdgeZoneState.SetupFailed);
            }
            finally
            {
                // Dispose disposes the semaphore, and releasing a disposed SemaphoreSlim throws,
                // so the release is skipped once the control is gone.
                if (!IsDisposed)
                    setupPagingSemaphore.Release();
            }
        }

        /// <summary>
        /// Hides the loader and hides and disables the button first; each state then turns back on
        /// only what it needs. SetupNotAllowed leaves both hidden, and SetupRunning keeps the
        /// current message text.
        /// </summary>
        private void SetUI(AudioEdgeZoneState state)
        {
            PicBoxLoader.Visible = false;
            BtnSetupPaging.Visible = false;
            BtnSetupPaging.Enabled = false;
            switch (state)
            {
                case AudioEdgeZoneState.SetupReady:
                    BtnSetupPaging.Text = Properties.Resources.AudioEdgeEnablePaging;
                    BtnSetupPaging.Visible = true;
                    BtnSetupPaging.Enabled = true;
                    messageUserControl.SetText(string.Format(Properties.Resources.AudioEdgeZoneNoPagingSource, activeZone.Name));
                    break;
                case AudioEdgeZoneState.SetupRunning:
                    BtnSetupPaging.Visible = true;
                    BtnSetupPaging.Enabled = false;
                    BtnSetupPaging.Text = Properties.Resources.AudioEdgeEnablingPagingForZone;
                    PicBoxLoader.Visible = true;
                    break;
                case AudioEdgeZoneState.SetupFailed:
                    BtnSetupPaging.Enabled = true;
                    BtnSetupPaging.Visible = true;
                    BtnSetupPaging.Text = Properties.Resources.AudioEdgeEnablePaging;
                    PicBoxLoader.Visible = false;
                    messageUserControl.SetText(Properties.Resources.AudioEdgePagingSetupFailed);
                    break;
                case AudioEdgeZoneState.SetupNotAllowed:
                    messageUserControl.SetText(string.Format(Properties.Resources.AudioEdgeZoneNoPagingSource, activeZone.Name));
                    break;
            }
        }

        private void BtnSetupPaging_Click(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Queued Paging Setup");
                // Dictionary.Add throws on a duplicate key, so an older entry for this zone is
                // dropped first; its task is not stopped, only no longer tracked.
                if (taskQueue.ContainsKey(activeZone.Id))
                {
                    taskQueue.Remove(activeZone.Id);
                }
                // Exceptions thrown inside the async method end up in the stored task, not in this
                // catch.
                taskQueue.Add(activeZone.Id, SetupPagingSourcesAsync(activeSite, activeZone));
            }
            catch (Exception ex)
            {
                Telvonex.LoggerRegistryConfig.Log.Error("Error when setting up paging source for zone.", ex);
            }
        }
    }
}
