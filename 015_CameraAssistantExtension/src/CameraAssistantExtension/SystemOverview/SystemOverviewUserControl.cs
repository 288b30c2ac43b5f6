/*
 * Lists the machines reported by the VideoOS SystemManager in three groups (servers, connected
 * clients, misc), filters them by text and by two update toggles, and shows the selected machine's
 * details in a sidebar. After the user logs in through the login service, it also loads, updates
 * and shows site controller data for recording servers, and lets the user claim a site controller
 * or add devices to it. The constructor wires the events and starts the first load without waiting
 * for it; later loads go through RefreshAsync, which rebuilds every panel and selects again the
 * panel that was selected before. State shared across the handlers includes
 * currentlySelectedPanel, siteControllerHelper (which holds the logged-in flag and the access
 * token) and two cancellation sources that Dispose cancels. Network, event server and site
 * controller failures become a notification bar message plus a log entry rather than being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SystemOverview.SiteController;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using CameraAssistantExtension.SystemOverview.SiteController.Services;
using CameraAssistantExtension.SystemOverview.SiteController.UI;
using Telvonex.WebBrowser;
using Telvonex.OptimizerCommon.SystemControl;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using VideoOS.Platform;
using MachineType = CameraAssistantExtension.SystemOverview.Private.MachineType;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace CameraAssistantExtension.SystemOverview
{
    /// <summary>
    /// An overview of all the telvonex systems in your surveillance system such as cameras, encoders, IO Modules, etc.
    /// This user control can be opened with Camera Assistant Extension -> System Overview perspective button.
    /// This code creates a SystemOverviewWorkSpaceState that is used to be saved and restored with VideoOS Workspaces,
    /// previously perspectives.
    /// </summary>
    internal partial class SystemOverviewUserControl : UserControl
    {
        /// <summary>
        /// Ten-second timeout passed to RequestMachineListAsync on both the initial load and every
        /// refresh.
        /// </summary>
        private readonly TimeSpan requestTimespan = new(0, 0, 10);
        /// <summary>
        /// Both fonts are captured in SetupFiltering. The "cleared" font is the designer font of
        /// the filter box and is used while the placeholder text shows. The "default" font comes
        /// from a new Label and is used while the user types.
        /// </summary>
        private Font filterboxFontCleared;
        private Font filterboxFontDefault;

        /// <summary>
        /// This color is used for the bars between the items in the list, and the
        /// bar above textbox to show the machine status. Additional it is used for
        /// the bar at the top when loading.
        /// </summary>
        private Color dividerAndBarColor = DraraDex.Grey3;

        /// <summary>
        /// Holds the one panel currently marked IsSelected. Only ChangeCurrentlySelectedPanel and
        /// SetupPanels change it. The claim, add-devices and site controller update handlers read
        /// its MachineInfoWrapper and SiteController.
        /// </summary>
        private MachineInfoPanel currentlySelectedPanel;
        /// <summary>
        /// Token for helper calls that list organizations, add devices and fetch recording server
        /// data. Dispose cancels it, so awaits still pending at close end with
        /// OperationCanceledException.
        /// </summary>
        private CancellationTokenSource cts = new();
        /// <summary>
        /// A true result from LoginAsync here is what switches siteControllerHelper.IsLoggedIn on.
        /// </summary>
        private ISolmeBexLoginService solmeBexLoginService = new SolmeBexLoginService();
        /// <summary>
        /// Shared by every site controller path. Its IsLoggedIn flag decides whether site
        /// controller data is fetched, updated or shown at all.
        /// </summary>
        private SiteControllerHelper siteControllerHelper = new();
        /// <summary>
        /// Separate token used only by the per-host updates in UpdateAllSCInfoAsync. Dispose
        /// cancels it as well.
        /// </summary>
        private CancellationTokenSource ctSiteControllerRefresh = new();

        public SystemOverviewUserControl()
        {
            // Must run first, because every subscription below uses controls that the designer
            // code creates.
            InitializeComponent();
            // The sidebar raises these events for three actions: claiming a site controller for an
            // organization, adding devices, and asking to log in.
            sidebar.SiteControllerClaimInitiated += SiteControllerClaimInitiated;
            sidebar.AddDevicesToSc += AddDevicesToSc;
            sidebar.OpenLoginDialog += AccountLinkClicked;
            
            // The account link and the sidebar's login request share one handler, so both start
            // the same login flow.
            accountControl.AccountLinkClicked += AccountLinkClicked;
            SetupHoverEffects();
            SetupFiltering();
            SetColors();
            // The constructor returns before any machines arrive. The task is handed to Track
            // instead of being awaited, and the loading icon stays until
            // GetMachinesAndAddToPanelsAsync hides it.
            GetMachinesAndAddToPanelsAsync().Track(Tracker.Instance, "Setup system");
        }

        private void AccountLinkClicked(object sender, EventArgs e)
        {
            // Only starts a login. A click while already logged in does nothing.
            if (!siteControllerHelper.IsLoggedIn)
            {
                LoginAsync().Track(Tracker.Instance, "SolmeBex - Log in");
            }
            else
            {
                // We should trace logout potentially, but this control is not fully disposed for now.
            }
        }

        private void AddDevicesToSc(object sender, EventArgs e)
        {
            // Synchronous event bridge that passes the async work to Track, so its failures are
            // reported there rather than lost.
            AddDevicesToScAsync(sender, e).Track(Tracker.Instance, "Add devices to Site controller");
        }

        private async Task AddDevicesToScAsync(object sender, EventArgs e)
        {

            // Only an AddDevices sender is handled; any other sender is ignored.
            if (sender is SiteController.UI.AddDevices item)
            {
                // Stays null when AddDevicesAsync throws. The sidebar then receives null in place
                // of the list of devices that were not added.
                List<Device> notAddedMilestoneDevices = null;

                try
                {
                    notAddedMilestoneDevices = await siteControllerHelper.AddDevicesAsync(item, cts.Token);
                    // A successful add hides any error left over from an earlier attempt.
                    panelNotificationBar.Visible = false;
                }
                catch (WebException webException)
                {
                    ShowNotificationBar(CameraAssistantExtension.Properties.Resources.ConnectionErrorTryAgain);
                    Log.Error("Couldn't add device to site controller", webException);
                }
                catch (HttpRequestException httpRequestException)
                {
                    ShowNotificationBar(CameraAssistantExtension.Properties.Resources.ConnectionErrorTryAgain);
                    Log.Error("Couldn't add device to site controller", httpRequestException);
                }
                catch (SitecontrollerIAMException ex)
                {
                    ShowNotificationBar(ex.Message);
                    Log.Error(ex.Message, ex);
                }
                finally
                {
                    // The finally block runs after success and after each caught failure, so the
                    // server row and the sidebar are redrawn either way. The logged-in flag passed
                    // to the sidebar is fixed to true, since adding devices is only offered after
                    // login.
                    serversGroup.UpdateSiteControllerInfo(this.currentlySelectedPanel, item.ScData,
                        siteControllerHelper.IsLoggedIn);
                    sidebar.SetSiteControllerInfo(this.currentlySelectedPanel.MachineInfoWrapper.MachineData, true,
                        notAddedMilestoneDevices);
                }
            }
        }

        private void SiteControllerClaimInitiated(object sender, EventArgs e)
        {
            // Same bridge pattern as AddDevicesToSc: the async work is started and passed to
            // Track.
            ClaimScAsync(sender).Track(Tracker.Instance, "Setup Site controller");
        }


        private async Task ClaimScAsync(object sender)
        {
            try
            {
                // The sender decides the path. An existing organization copies both the selected
                // id and name into the selected panel's site controller. A new organization sets
                // only the name and passes on its data collection choice. Any other sender skips
                // setup and only refreshes.
                if (sender is SiteController.UI.OrganizationControl orgControl)
                {
                    currentlySelectedPanel.SiteController.Organization.Id = orgControl.SelectedOrganizationId;
                    currentlySelectedPanel.SiteController.Organization.Name = orgControl.SelectedOrganizationName;
                    await siteControllerHelper.SetupOrganizationAndGetOrgIdAndOrgCertAsync(
                        currentlySelectedPanel.SiteController,
                        currentlySelectedPanel.MachineInfoWrapper.MachineData.DisplayName,
                        Resources.NewSiteComment, false);
                }
                else if (sender is CreateOrganizationControl createOrgControl)
                {
                    currentlySelectedPanel.SiteController.Organization.Name = createOrgControl.OrganizationName;
                    await siteControllerHelper.SetupOrganizationAndGetOrgIdAndOrgCertAsync(
                        currentlySelectedPanel.SiteController,
                        currentlySelectedPanel.MachineInfoWrapper.MachineData.DisplayName,
                        Resources.NewSiteComment, createOrgControl.DataCollectionEnabled);
                }

                // Reloads machines and site controller data, so the claimed controller shows with
                // its new state in rebuilt panels.
                await RefreshAsync();
                panelNotificationBar.Visible = false;
            }
            catch (HttpRequestException httpRequestException)
            {
                ShowNotificationBar(Resources.SiteProvisionError);
                Log.Error("Couldn't provision site", httpRequestException);
            }
            catch (WebException webException)
            {
                ShowNotificationBar(Resources.SiteProvisionError);
                Log.Error("Couldn't provision site", webException);
            }
            catch (SitecontrollerIAMException ex)
            {
                ShowNotificationBar(ex.Message);
                Log.Error("Couldn't provision site", ex);
            }
            catch (Exception ex)
            {
                // Unexpected errors are only tracked; no notification is shown for them.
                Tracker.Instance.TrackException(ex);
            }
        }

        #region Colors

        /// <summary>
        /// Called once from the constructor after InitializeComponent, so these colors replace the
        /// designer's ones.
        /// </summary>
        private void SetColors()
        {
            sidebar.SetBackgroundColor(dividerAndBarColor);
            SetLabelColors(DraraDex.Grey7);
            SetDividerColors(dividerAndBarColor);
            panelGreyBar.BackColor = dividerAndBarColor;
            panelGreyBorderDivider.BackColor = dividerAndBarColor;
            // The hover handlers apply the same tint, so the icon returns to this color when the
            // pointer leaves.
            buttonRefresh.Image = buttonRefresh.Image.Colorize(DraraDex.Grey7);
            upgradeSettingsLinkLabel.LinkColor = DraraDex.Blue4;
            marqueeBar.ForeColor = DraraDex.Blue4;
        }

        private void SetDividerColors(Color color)
        {
            serversGroup.SetLabelAndBarColor(color);
            clientMachineGroupGroup.SetLabelAndBarColor(color);
            miscGroup.SetLabelAndBarColor(color);
        }

        private void SetLabelColors(Color color)
        {
            labelNotification.ForeColor = color;
            labelShowUpdatedOptimizers.ForeColor = color;
            lblShowEdgeHosts.ForeColor = color;
        }

        #endregion

        private void ShowNotificationBar(string textToSet)
        {
            // Sets a grey background each time it is shown, replacing the LemonChiffon colour set
            // in the designer.
            panelNotificationBar.BackColor = DraraDex.Grey2;
            labelNotification.Text = textToSet;
            panelNotificationBar.Visible = true;
        }

        #region Filter events

        private void SetupFiltering()
        {
            // The placeholder is set before TextChanged is subscribed, so this assignment does not
            // start a filter pass at startup.
            textBoxFilter.Text = Resources.FilterText;
            checkBoxShowNeedUpdate.CheckButtonClicked += CheckBoxShowNeedUpdateCheckButtonClicked;
            cbEdgeHostsNeedUpdate.CheckButtonClicked += CheckBoxEdgeHostsNeedUpdate;
            textBoxFilter.TextChanged += TextBoxFilter_TextChanged;
            textBoxFilter.MouseClick += TextBoxFilter_MouseClick;

            // A fresh Label gives the default control font, which TextBoxFilter_MouseClick
            // switches to when editing starts.
            filterboxFontDefault = new Label().Font;
            filterboxFontCleared = textBoxFilter.Font;
        }

        private void CheckBoxEdgeHostsNeedUpdate(object sender, EventArgs e)
        {
            // Both toggle handlers track their own event name and then run the same filter pass
            // using all three current criteria.
            try
            {
                Tracker.Instance.TrackEvent("Filter On Edge Host Which Needs Update");
                FilterThroughDevices();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void CheckBoxShowNeedUpdateCheckButtonClicked(object sender, EventArgs e)
        {
            try
            {
                Tracker.Instance.TrackEvent("Filter On Machine Which Needs Update");
                FilterThroughDevices();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TextBoxFilter_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs on every text change, including the changes made by ClearFilterTextBox and
                // by the Clear call in TextBoxFilter_MouseClick.
                FilterThroughDevices();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ButtonClearFilter_Click(object sender, EventArgs e)
        {
            try
            {
                ClearFilterTextBox();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ClearFilterTextBox()
        {
            // Restores the placeholder look: placeholder text, the designer font, and gray text.
            textBoxFilter.Text = Resources.FilterText;
            textBoxFilter.Font = filterboxFontCleared;
            textBoxFilter.ForeColor = Color.Gray;
            FilterThroughDevices();
        }

        private void FilterThroughDevices()
        {
            // Each group receives the raw box text, which may be the placeholder, along with both
            // toggle states. Each group applies the filter to its own panels.
            serversGroup.FilterPanels(textBoxFilter.Text, checkBoxShowNeedUpdate.Checked, cbEdgeHostsNeedUpdate.Checked);
            clientMachineGroupGroup.FilterPanels(textBoxFilter.Text, checkBoxShowNeedUpdate.Checked,
                cbEdgeHostsNeedUpdate.Checked);
            miscGroup.FilterPanels(textBoxFilter.Text, checkBoxShowNeedUpdate.Checked, cbEdgeHostsNeedUpdate.Checked);
        }


        private void TextBoxFilter_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Only the placeholder is wiped, so clicking into a filter the user typed keeps
                // it. The font and color switch happens on every click.
                if (textBoxFilter.Text == Resources.FilterText)
                {
                    textBoxFilter.Clear();
                }

                textBoxFilter.Font = filterboxFontDefault;
                textBoxFilter.ForeColor = Color.Black;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #endregion

        private MachineInfoPanel FindMachinePanel(Machine machine)
        {
            // Groups are searched in the order servers, clients, misc. The first non-null match
            // wins, and the result is null when no group has the machine.
            return serversGroup.FindMachinePanel(machine)
                   ?? clientMachineGroupGroup.FindMachinePanel(machine)
                   ?? miscGroup.FindMachinePanel(machine);
        }

        /// <summary>
        /// Hides the user guide info label and picture info.
        /// </summary>
        private void HideStartupInfo()
        {
            labelStartInfo.Visible = false;
            pictureBoxInfo.Visible = false;
        }

        private void ShowMachinesLoading(bool showLoadingIcon)
        {
            // The refresh button stays disabled while the loading icon shows. The start-up info
            // panel is hidden in both cases.
            buttonRefresh.Enabled = !showLoadingIcon;
            panelSystemOverviewInfo.Visible = false;
            pictureBoxLoading.Visible = showLoadingIcon;
        }

        private void SetupHoverEffects()
        {
            // Only the refresh button gets hover tinting.
            buttonRefresh.MouseEnter += Button_MouseEnter;
            buttonRefresh.MouseLeave += Button_MouseLeave;
        }

        private void Button_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    // Leaving tints the icon back to Grey7, the resting color set in SetColors.
                    // Entering tints it Blue4.
                    button.Image = button.Image.Colorize(DraraDex.Grey7);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void Button_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (sender is Button button)
                {
                    button.Image = button.Image.Colorize(DraraDex.Blue4);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void SetupPanels(ICollection<Machine> collection,
            Dictionary<string, RecServerScData> recordingServers, bool track = false)
        {
            // Each machine gets one new panel, placed into a group by AddNewMachinePanel and kept
            // here for the reselect and tracking steps.
            List<MachineInfoPanel> machineInfoPanels = new();
            foreach (Machine machine in collection)
            {
                MachineInfoPanel machinePanel = AddNewMachinePanel(machine, recordingServers);
                machineInfoPanels.Add(machinePanel);
            }

            // The new panels are filtered at once, so a refresh keeps whatever filter text and
            // toggles were active.
            FilterThroughDevices();

            // Panels are rebuilt on every refresh, so the old selection is matched by panel Name
            // on the new panels. If no new panel has that name, the first panel is selected, or
            // nothing when the list is empty.
            if (currentlySelectedPanel != null)
            {
                var machinePanel =
                    machineInfoPanels.Find(p => p.Name == currentlySelectedPanel.Name)
                    ?? machineInfoPanels.FirstOrDefault();
                if (machinePanel != null) ChangeCurrentlySelectedPanel(machinePanel);
                else currentlySelectedPanel = null;
            }
            else
            {
                // With no earlier selection, the first panel is selected. An empty machine list
                // leaves the selection null.
                var machinePanel = machineInfoPanels.FirstOrDefault();
                if (machinePanel != null) ChangeCurrentlySelectedPanel(machinePanel);
            }

            // Only GetMachinesAndAddToPanelsAsync passes true, so module and machine-type
            // telemetry is sent once per control, not on each refresh.
            if (track)
            {
                TrackModules(machineInfoPanels);
                TrackMachineCount(machineInfoPanels);
            }
        }

        private void TrackModules(List<MachineInfoPanel> machineInfoPanels)
        {
            try
            {
                // Counts how often each module type appears across all panels. Example: panels
                // with modules [A, B] and [A] give {A: 2, B: 1}. The attribute dictionary is sent
                // empty.
                Dictionary<string, double> moduleMeasures = new();
                Dictionary<string, string> moduleAttributes = new();
                foreach (var type in machineInfoPanels.SelectMany(panel =>
                             panel.MachineInfoWrapper.Modules.Select(module => module.Type.ToString())))
                {
                    if (moduleMeasures.ContainsKey(type))
                    {
                        moduleMeasures[type]++;
                    }
                    else
                    {
                        moduleMeasures.Add(type, 1);
                    }
                }

                Tracker.Instance.TrackEvent("Module Types", moduleAttributes, moduleMeasures);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void TrackMachineCount(List<MachineInfoPanel> machineInfoPanels)
        {
            try
            {
                // Panels whose tracking type equals its default value are skipped. The rest are
                // grouped by type and counted. Example: types [X, X, Y, default] give {X: 2, Y:
                // 1}, sent with each key as the type's ToString().
                var machineTypes = machineInfoPanels
                    .Where(panel => panel.MachineTypeForTracking != default)
                    .GroupBy(panel => panel.MachineTypeForTracking)
                    .Select(g => new TypeWithCount<string, int>(g.Key, g.Select(panel => panel.MachineTypeForTracking).Count()));

                Dictionary<string, string> machineTypeAttributes = new();
                Dictionary<string, double>
                    machineTypeValues = machineTypes.ToDictionary(x => x.Type.ToString(), x => (double)x.Count);

                Tracker.Instance.TrackEvent("Machine Types", machineTypeAttributes, machineTypeValues);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void IsSelectedChanged(object sender, EventArgs e)
        {
            try
            {
                // Wraps the selection change so that anything it throws, including a failed cast
                // of the sender, is tracked instead of escaping the event.
                ChangeCurrentlySelectedPanel(sender);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

        }

        private void ChangeCurrentlySelectedPanel(object sender)
        {
            try
            {
                // The cast throws for any sender that is not a MachineInfoPanel. This method
                // catches only ObjectDisposedException, so other exceptions go to the caller.
                var machineInfoPanel = (MachineInfoPanel)sender;
                // Selecting the panel that is already selected does nothing, so the sidebar is not
                // rebuilt.
                if (currentlySelectedPanel != machineInfoPanel)
                {
                    if (currentlySelectedPanel is not null)
                        currentlySelectedPanel.IsSelected = false;

                    currentlySelectedPanel = machineInfoPanel;
                    // Every time the selection changes, set or update the selected panel
                    currentlySelectedPanel.IsSelected = true;

                    // Order matters: clear the sidebar, fill it with the new machine, and then
                    // apply site controller data, which reads that machine from
                    // currentlySelectedPanel.
                    sidebar.ClearPanels();
                    sidebar.SetMachineInfo(currentlySelectedPanel.MachineInfoWrapper);
                    // Reuses the dictionary last stored on the sidebar, so changing the selection
                    // triggers no new site controller fetch.
                    RefreshSiteControllerInfo(sidebar.SiteControllers);
                }
            }
            catch (ObjectDisposedException)
            {
                /* happens when a new row gets selected before the previous one has been disposed */
            }
        }

        private async Task UpdateAllSCInfoAsync(Dictionary<string, RecServerScData> siteControllers)
        {
            // When not logged in, nothing is updated and the task completes at once.
            if (siteControllerHelper.IsLoggedIn)
            {
                var handle = Tracker.Instance.StartMeasureOperation("Update all Edge hosts");
                try
                {
                    var start = DateTime.Now;

                    //Filter out SC's that are not provisioned and hostnames that are null/empty
                    IEnumerable<Task<RecServerScData>> taskList =
                        siteControllers
                            .Where(sc => sc.Value.HasProvisionedSiteController &&
                                         !string.IsNullOrEmpty(sc.Value.HostName))
                            .Select(sc =>
                                siteControllerHelper.UpdateDeviceInformationAsync(sc.Value,
                                    ctSiteControllerRefresh.Token));
                    // The updates run at the same time. If any of them fails, the await rethrows
                    // and the caller handles the error.
                    await Task.WhenAll(taskList);

                    Tracker.Instance.StopMeasureOperation(handle);

                    Log.Info("Updated {0} Edge host(s) in {1} seconds", siteControllers.Count,
                        (DateTime.Now - start).TotalSeconds);
                }
                finally
                {
                    Tracker.Instance.StopMeasureOperation(handle);
                }
            }
        }

        private void ButtonRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                // RefreshAsync disables this button itself until it finishes, so further clicks
                // cannot start a second refresh in parallel.
                RefreshAsync().Track(Tracker.Instance, "System overview refresh");
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private async Task GetMachinesAndAddToPanelsAsync()
        {
            bool isConnectionError = false;
            // Keeps an empty list when the request throws, so panels are still built (none) and
            // the loading icon is still removed.
            ICollection<Machine> machines = new List<Machine>();

            try
            {
                // Clears the cached latest versions so the panels built next compare against
                // current releases.
                MachineInfoPanel.ResetLatestVersionsCache();
                machines = await SystemManager.Instance.RequestMachineListAsync(requestTimespan);
                // A request that returns while the SystemManager has zero connections is also
                // treated as a connection error.
                isConnectionError = SystemManager.Instance.ConnectionCount == 0;
            }
            catch (MIPException)
            {
                isConnectionError = true;
            }

            // Site controller data is empty on the first load, because no login has happened yet.
            // Passing true turns on telemetry for this one build.
            SetupPanels(machines, new Dictionary<string, RecServerScData>(), true);
            ShowMachinesLoading(false);
            if (isConnectionError)
            {
                Log.Error("No connection to event server");
                ShowNotificationBar(Resources.NoConnectionError);
            }
        }



        private async Task RefreshAsync()
        {
            // The two flags choose the message after the try: event server errors win over network
            // errors, and with neither flag set the bar is hidden.
            var isEventServerError = false;
            var isNetworkError = false;
            buttonRefresh.Enabled = false;
            // The marquee shows progress until the finally block stops it, whatever the outcome.
            marqueeBar.Start();

            try
            {
                Task<Dictionary<string, RecServerScData>> siteControllers = null;
                MachineInfoPanel.ResetLatestVersionsCache();

                // Starting the site controller fetch before awaiting the machine list lets both
                // requests run at the same time.
                if (siteControllerHelper.IsLoggedIn)
                    siteControllers = GetRecordingServersDataAsync();

                var machines = await SystemManager.Instance.RequestMachineListAsync(requestTimespan);
                var siteControllersAwaited = new Dictionary<string, RecServerScData>();

                if (siteControllers != null)
                {
                    siteControllersAwaited = await siteControllers;
                    // Stores the fresh dictionary on the sidebar before updating, since
                    // ChangeCurrentlySelectedPanel reads it back from there during SetupPanels.
                    sidebar.SiteControllers = siteControllersAwaited;
                    await UpdateAllSCInfoAsync(siteControllersAwaited);
                }

                // The old panels are removed only after the new data has arrived. If a request
                // throws, the previous panels stay on screen.
                serversGroup.ClearPanels();
                clientMachineGroupGroup.ClearPanels();
                miscGroup.ClearPanels();

                // No telemetry flag is passed here, so refreshes do not repeat the startup
                // tracking.
                SetupPanels(machines, siteControllersAwaited);

                // Checked after the rebuild, so zero connections still builds the panels but shows
                // the event server message.
                isEventServerError = SystemManager.Instance.ConnectionCount == 0;

                FilterThroughDevices();
                panelNotificationBar.Visible = false;
            }
            catch (WebException webException)
            {
                Log.Error("Connection error", webException);
                isNetworkError = true;
            }
            catch (HttpRequestException httpRequestException)
            {
                Log.Error("Connection error", httpRequestException);
                isNetworkError = true;
            }
            catch (MIPException)
            {
                // Flags a failed machine list request from VideoOS as an event server error rather
                // than a network error.
                isEventServerError = true;
            }
            catch (OperationCanceledException)
            {
                /* closing a workspace while refreshing causes a cancellation, do nothing */
            }
            catch (ObjectDisposedException)
            {
                /* happens when closing while refreshing */
                Log.Info("Dispose exception");
            }
            finally
            {
                // Runs even after cancellation or disposal, so the button is never left disabled.
                marqueeBar.Stop(true);
                buttonRefresh.Enabled = true;
            }

            if (isEventServerError)
            {
                Log.Error("No connection to event server");
                ShowNotificationBar(Resources.NoConnectionError);
            }
            else if (isNetworkError)
            {
                ShowNotificationBar(Resources.ConnectionErrorTryAgain);
            }
            else
            {
                panelNotificationBar.Visible = false;
            }

        }

        private void MachineInfoPanel_OnChanged(object sender, EventArgs e)
        {
            // Any change reported by a panel triggers a new filter pass over all groups, so the
            // changed panel is checked again against the current criteria.
            FilterThroughDevices();
        }

        /// <summary>
        /// Creates a new MachineInfoPanel with the given Machine info and our event listener to listen for
        /// IsSelectedChanged.
        /// </summary>
        /// <param name="machine">the info used to fill the machines in to the panel</param>
        /// <param name="recordingServers">the rec servers that are in a d</param>
        /// <returns>returns a filled in MachineInfoPanel</returns>
        private MachineInfoPanel AddNewMachinePanel(Machine machine,
            Dictionary<string, RecServerScData> recordingServers)
        {
            // The panel receives the current logged-in state and the site controller dictionary
            // when it is built.
            MachineInfoPanel machinePanel = new(machine, recordingServers, siteControllerHelper.IsLoggedIn);
            machinePanel.OnChanged += MachineInfoPanel_OnChanged;

            // Only the first machine type decides the group. Recording and management servers go
            // to servers, user clients go to clients, and everything else goes to misc.
            switch (machinePanel.MachineInfoWrapper.MachineTypeList.FirstOrDefault())
            {
                case MachineType.RecordingServer:
                case MachineType.ManagementServer:
                    serversGroup.AddMachineInfoPanel(machinePanel);
                    break;
                case MachineType.UserClient:
                    clientMachineGroupGroup.AddMachineInfoPanel(machinePanel);
                    break;
                default:
                    miscGroup.AddMachineInfoPanel(machinePanel);
                    break;
            }

            // Subscribed after the panel has been placed in its group. IsSelectedChanged then
            // routes clicks into ChangeCurrentlySelectedPanel.
            machinePanel.IsSelectedChanged += IsSelectedChanged;

            return machinePanel;
        }

        private void ButtonNotificationClose_Click(object sender, EventArgs e)
        {
            try
            {
                panelNotificationBar.Visible = false;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void UpgradeSettingsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // ShowDialog is modal, so the version check below runs only after the settings
                // form closes.
                UpgradeSettingsForm upgradeSettings = new();

                upgradeSettings.ShowDialog();

                // The next call has to be kept. The reason is that after upgrade settings has changed there is the possiblity
                // a newer optimizer is released - this resets the cache -.
                UpdateAllPanelsForVersionCheck();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Resets the cache for the latest version of software download. This makes sure that if the user has auto upgrade on, the latest software
        /// is downloaded. This is vital for users who does not close down there Management Client to often - latest software is made sure to be the
        /// the latest relased software. Also this function updates all Bricks to corrrect status after changes are made.
        /// </summary>
        private void UpdateAllPanelsForVersionCheck()
        {
            // Cleared before the groups update their panels, matching the reset that the initial
            // load and RefreshAsync do before building panels.
            MachineInfoPanel.ResetLatestVersionsCache();

            serversGroup.UpdatePanels();
            clientMachineGroupGroup.UpdatePanels();
            miscGroup.UpdatePanels();
        }

        /// <summary>
        /// Will update the Site Controller info for the currently selected panel if it has a related Site controller.
        /// It will also refresh the site controller data for all the machines in system overview panel.
        /// </summary>
        /// <param name="siteControllers"></param>
        private void RefreshSiteControllerInfo(Dictionary<string, RecServerScData> siteControllers)
        {
            // Stores the dictionary on the sidebar and updates every server row, then starts the
            // sidebar detail update only when the selection is a recording server. That task is
            // not awaited.
            sidebar.SiteControllers = siteControllers;
            serversGroup.UpdateSiteControllerInfo(siteControllers, siteControllerHelper.IsLoggedIn);

            if (currentlySelectedPanel != null && currentlySelectedPanel.MachineInfoWrapper.IsRecordingServer)
            {
                UpdateSiteControllerPanelAsync(siteControllers).Track(Tracker.Instance, "Update site controller");
            }
        }

        /// <summary>
        /// Will update the Site Controller panel for the currently selected panel with the currently selected SiteController.
        /// This might refresh the UI before an await, so it shows a Loading... icon before data has been loaded fully from
        /// the Site Controller API and Milestone API.
        /// </summary>
        /// <param name="siteControllers"></param>
        private async Task UpdateSiteControllerPanelAsync(Dictionary<string, RecServerScData> siteControllers)
        {
            try
            {
                // Even when called directly, only a recording server selection gets site
                // controller details.
                if (currentlySelectedPanel.MachineInfoWrapper.IsRecordingServer)
                {
                    Log.Info($"Site found: {currentlySelectedPanel.SiteController.SiteControllerFound} " +
                             $"Provisioned:{currentlySelectedPanel.SiteController.HasProvisionedSiteController}");
                    // A controller that is found, not yet provisioned, and seen while logged in
                    // gets the organization chooser. Its choice later comes back through
                    // SiteControllerClaimInitiated. Every other case shows the current info.
                    if (!currentlySelectedPanel.SiteController.HasProvisionedSiteController &&
                        currentlySelectedPanel.SiteController.SiteControllerFound
                        && siteControllerHelper.IsLoggedIn)
                    {
                        sidebar.ShowOrganizationControl(await siteControllerHelper.ListOrganizationsAsync(cts.Token));
                    }
                    else
                    {
                        sidebar.SetSiteControllerInfo(currentlySelectedPanel.MachineInfoWrapper.MachineData,
                            siteControllerHelper.IsLoggedIn, null);
                        serversGroup.UpdateSiteControllerInfo(siteControllers, siteControllerHelper.IsLoggedIn);
                    }
                }
            }
            catch (WebException webException)
            {
                // Only web and HTTP failures are caught here; other exceptions reach the Track
                // wrapper in RefreshSiteControllerInfo.
                ShowNotificationBar(Resources.ConnectionError);
                Log.Error("Couldn't update site controller panel", webException);
            }
            catch (HttpRequestException httpRequestException)
            {
                ShowNotificationBar(Resources.ConnectionError);
                Log.Error("Couldn't update site controller panel", httpRequestException);
            }
        }

        private async Task LoginAsync()
        {
            try
            {
                // A false result (login not completed) leaves all state unchanged.
                var isLoggedIn = await solmeBexLoginService.LoginAsync();

                if (isLoggedIn)
                {
                    Tracker.Instance.TrackEvent("SolmeBex logged in");
                    // Set before anything is fetched, and it stays true even if the fetches below
                    // fail.
                    siteControllerHelper.IsLoggedIn = true;
                    accountControl.SetText(solmeBexLoginService.UserEmail, string.Empty, true);
                    marqueeBar.Start();
                    // The access token has to reach the helper before
                    // GetRecordingServersDataAsync, which calls the site controller service.
                    siteControllerHelper.SetAccessToken(solmeBexLoginService);

                    try
                    {
                        var siteControllers = await GetRecordingServersDataAsync();
                        await UpdateAllSCInfoAsync(siteControllers);
                        RefreshSiteControllerInfo(siteControllers);
                        panelNotificationBar.Visible = false;

                        // Resizes the existing toggle to 24 by 12 pixels and reveals the edge host
                        // toggle and its label, which appear only after a successful fetch.
                        checkBoxShowNeedUpdate.Size = new Size(24, 12);
                        cbEdgeHostsNeedUpdate.Show();
                        lblShowEdgeHosts.Show();
                    }
                    catch (WebException webException)
                    {
                        ShowNotificationBar(Resources.ConnectionError);
                        Log.Error("Couldn't receive sitecontrollers1", webException);
                    }
                    catch (HttpRequestException httpRequestException)
                    {
                        ShowNotificationBar(Resources.ConnectionError);
                        Log.Error("Couldn't receive sitecontrollers2", httpRequestException);
                    }
                    catch (OperationCanceledException)
                    {
                        Log.Info("Closing during sitecontroller retrieval");
                    }
                    catch (ObjectDisposedException)
                    {
                        Log.Info("Dispose exception");
                    }
                }
                else
                {
                    /* user closed the login window before login completed */
                }
            }
            catch (CefRelaunchException ex)
            {
                // Shows the browser relaunch message and logs only the exception message.
                ShowNotificationBar(Resources.WebBrowserRelaunchError);
                Log.Error(ex.Message);
            }
            catch (Newtonsoft.Json.JsonException jsonException)
            {
                ShowNotificationBar(Resources.SolmeBexError);
                Log.Error("Couldn't login to SolmeBex", jsonException);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
            finally
            {
                // Stops the marquee on every path, including an aborted login, even though it was
                // only started after a successful login.
                marqueeBar.Stop(true);
            }
        }

        private async Task<Dictionary<string, RecServerScData>> GetRecordingServersDataAsync()
        {
            var start = DateTime.Now;
            var handle = Tracker.Instance.StartMeasureOperation("Get Edge host(s) Info");
            try
            {
                // Uses the shared token, so closing the control cancels this request. Any failure
                // propagates to the caller after the finally block runs.
                var siteControllers = await siteControllerHelper.GetRecordingServersDataAsync(cts.Token);
                Tracker.Instance.StopMeasureOperation(handle);
                Log.Info("Found {0} Edge host(s) in {1} seconds", siteControllers.Count,
                    (DateTime.Now - start).TotalSeconds);

                return siteControllers;
            }
            finally
            {
                Tracker.Instance.StopMeasureOperation(handle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer container and the login service are disposed first. Each token
                // source is cancelled before it is disposed, so pending awaits end through their
                // OperationCanceledException handlers.
                components?.Dispose();
                solmeBexLoginService?.Dispose();
                cts?.Cancel();
                cts?.Dispose();
                ctSiteControllerRefresh?.Cancel();
                ctSiteControllerRefresh?.Dispose();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Simple pair of a value and its count, used by TrackMachineCount to carry each grouped
    /// machine type and its count before they are turned into a dictionary.
    /// </summary>
    internal class TypeWithCount<TType, TCount>
    {
        public TType Type;
        public TCount Count;

        public TypeWithCount(TType type, TCount count)
        {
            Type = type;
            Count = count;
        }
    }
}
