/*
 * Shows one machine as a selectable card with its name, its roles, an icon for its type, one row
 * per installed module with a version-status icon, and, for recording servers, an edge-host
 * symbol. The constructor builds the controls and wraps the Machine. It then starts the module
 * rows without awaiting them, matches the machine to its recording-server data, writes the role
 * text and wires hover and click handlers. Module rows appear at once with an Unknown icon and are
 * updated when a version lookup finishes. Lookups read version text files over HTTP and are cached
 * per URL in a static dictionary shared by every panel. The owner listens to OnChanged for
 * HasOutdatedModules changes and to IsSelectedChanged for clicks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.SystemControl;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SystemOverview.Private;
using CameraAssistantExtension.SystemOverview.RemoteUpgrade;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;

namespace CameraAssistantExtension.SystemOverview
{
    /// <summary>
    /// Card control whose selection state drives its panel, border and icon colours. Hover colours
    /// sit on top of whichever state is current.
    /// </summary>
    internal class MachineInfoPanel : UserControl
    {
        /// <summary>
        /// One task per URL, so panels asking for the same URL await a single download. Failed or
        /// unparsable downloads are cached too, as version 0.0, and are not retried until
        /// ResetLatestVersionsCache clears the dictionary.
        /// </summary>
        private static readonly Dictionary<string, Task<Version>> LatestVersionTasks = new Dictionary<string, Task<Version>>();

        /// <summary>
        /// The vendor's site is a setting (TELVONEX_VENDOR_URL).
        /// </summary>
        [Localizable(false)]
        private static string BodyWornVersionUrl => (Environment.GetEnvironmentVariable("TELVONEX_VENDOR_URL") ?? "https://www.vendor.example") + "/ftp/pub_soft/cam_srv/optimizer_body_worn/latest/ver.txt";

        /// <summary>
        /// Fixed display names for module rows, used by GetModuleLabel.
        /// </summary>
        [Localizable(false)]
        private readonly string optimizerModule = "MineNo";
        [Localizable(false)]
        private readonly string bodywornModule = "MineNo Body Worn Extension";
        /// <summary>
        /// Appended to the management server URI, followed by ver.txt.
        /// GetPublishedOptimizerVersionAsync tries this path first and the admin path below only
        /// when this one yields no usable version.
        /// </summary>
        [Localizable(false)]
        private const string PublishedRelativeUrl = "/installation/MineNo/(published version)/All Languages/en-US/";
        [Localizable(false)]
        private const string PublishedAdminRelativeUrl = "/installation/Admin/MineNo/(published version)/All Languages/en-US/";

        /// <summary>
        /// Paired default and selected colours for the background panel, machine icon and border.
        /// The hover variants are applied by the enter handler, and the leave handler restores the
        /// plain ones.
        /// </summary>
        private readonly Color panelSelectedColor = DraraDex.Blue0;
        private readonly Color panelDefaultColor = DraraDex.Grey2;
        private readonly Color iconSelectedColor = DraraDex.Blue4;
        private readonly Color iconDefaultColor = DraraDex.Grey7;
        private readonly Color borderDefaultColor = DraraDex.Grey3;
        private readonly Color borderSelectedColor = DraraDex.Blue4;
        private readonly Color panelDefaultHoverColor = DraraDex.Grey3;
        private readonly Color panelSelectedHoverColor = DraraDex.Blue1;

        /// <summary>
        /// Change this only through IsSelected so the colours are refreshed.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Owned by the panel and disposed in Dispose.
        /// </summary>
        private ToolTip siteControllerToolTip = new ToolTip();

        private Panel panelBorderFrame;
        private Panel DevicePanel;
        private Label labelMachineName;
        private PictureBox machineTypeIcon;
        private Label labelRole;
        private TableLayoutPanel tableLayoutDevices;
        private PictureBox scPictureBox;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel backPanel;
        private IContainer components = null;

        /// <summary>
        /// Starts as an empty record and is replaced only on the signed-in path of
        /// AddSiteControllerSymbol, so non-recording servers and signed-out panels keep the empty
        /// one.
        /// </summary>
        internal RecServerScData SiteController { get; private set; } = new RecServerScData();
        /// <summary>
        /// Joins the machine types with "+", so RecordingServer and SmartClient give
        /// "RecordingServer+SmartClient". An empty type list gives an empty string.
        /// </summary>
        public string MachineTypeForTracking => string.Join("+", MachineInfoWrapper.MachineTypeList.Select(m => m.ToString()));

        public MachineInfoWrapper MachineInfoWrapper { get; private set; }
        /// <summary>
        /// Becomes true once any module row resolves to a status other than UpToDate, Unknown
        /// included. Only UpdateModulesWithoutRefresh sets it back to false.
        /// </summary>
        public bool HasOutdatedModules { get; private set; }
        /// <summary>
        /// Set only on the signed-in path. Not found, unsynchronized and not claimed set it true,
        /// and a synchronized provisioned controller sets it false. Unreachable leaves the previous
        /// value.
        /// </summary>
        public bool EdgeHostNeedsUpdate { get; private set; }

        /// <summary>
        /// Raised when HasOutdatedModules turns true and when UpdateModulesWithoutRefresh resets
        /// it.
        /// </summary>
        public event EventHandler OnChanged;
        /// <summary>
        /// Raised on every click, even when the panel was already selected.
        /// </summary>
        public event EventHandler IsSelectedChanged;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Skipping an unchanged value avoids colorizing the machine icon again for no
                // reason.
                if (value == isSelected) return;
                isSelected = value;
                UpdateSelectionUI();
            }
        }

        /// <summary>
        /// InitializeComponent must run first because every later step touches the designer
        /// controls. The AddModuleAsync tasks are not awaited, but each adds its row before its
        /// first await, so the main module row always comes before the body-worn row.
        /// </summary>
        public MachineInfoPanel(Machine machineInfo, Dictionary<string, RecServerScData> recordingServerData, bool isLoggedIn)
        {
            InitializeComponent();
            MachineInfoWrapper = new MachineInfoWrapper(machineInfo);
            // The host name becomes the control name, which distinguishes the card by host among
            // its siblings.
            Name = machineInfo.HostName;
            labelMachineName.Text = machineInfo.DisplayName;

            // The task is handed to Track with a label instead of being awaited, so the
            // constructor returns before any version lookup finishes.
            AddModuleAsync(false).Track(Tracker.Instance, "Add System Overview Module");

            if (MachineInfoWrapper.Modules.Any(module => module.Type == ModuleType.TelvonexBodyWorn))
            {
                AddModuleAsync(true).Track(Tracker.Instance, "Add System Overview Module");
            }

            // Has an effect only when the machine is a recording server.
            AddSiteControllerSymbol(recordingServerData, isLoggedIn);
            // Must run before SetupForm, because SetToolTipText copies the role text into a
            // tooltip at that moment.
            SetServiceRole();
            SetupForm();
        }

        /// <summary>
        /// Later lookups download again. Tasks that are already running still complete for the
        /// panels awaiting them.
        /// </summary>
        public static void ResetLatestVersionsCache()
        {
            LatestVersionTasks.Clear();
        }

        /// <summary>
        /// Types with no case keep the current image, which at first is the designer placeholder.
        /// ManagementServer and ThisMachine share one icon.
        /// </summary>
        public void SetIcon(MachineType machineType)
        {
            switch (machineType)
            {
                case MachineType.RecordingServer:
                    machineTypeIcon.Image = Resources.iconRecordingServer;
                    break;
                case MachineType.UserClient:
                    machineTypeIcon.Image = Resources.iconUserClient_24x24;
                    break;
                case MachineType.SmartClient:
                    machineTypeIcon.Image = Resources.iconSmartClient_24x24;
                    break;
                case MachineType.ManagementServer:
                    machineTypeIcon.Image = Resources.iconThisMachine_24x24;
                    break;
                case MachineType.ThisMachine:
                    machineTypeIcon.Image = Resources.iconThisMachine_24x24;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the module rows in place. RowCount goes back to 1 so that AddModuleAsync, which
        /// writes into row RowCount - 1, starts again at row 0. Cached versions are reused unless
        /// ResetLatestVersionsCache ran first.
        /// </summary>
        public void UpdateModulesWithoutRefresh()
        {
            tableLayoutDevices.Controls.Clear();
            tableLayoutDevices.RowCount = 1;

            HasOutdatedModules = false;
            // Listeners see the cleared state before the rows are evaluated again.
            OnChanged?.Invoke(this, EventArgs.Empty);

            AddModuleAsync(false).Track(Tracker.Instance, "Add System Overview Module");

            if (MachineInfoWrapper.Modules.Any(module => module.Type == ModuleType.TelvonexBodyWorn))
            {
                AddModuleAsync(true).Track(Tracker.Instance, "Add System Overview Module");
            }

            // The new module labels already exist here, because AddModuleAsync adds them before
            // awaiting, so they get the colour too.
            SetLabelsWithColor(DraraDex.Grey7);
        }

        /// <summary>
        /// Appends each type's display string separated by ", ". On the host itself, the "your
        /// machine" text is put in front on its own line.
        /// </summary>
        public void SetServiceRole()
        {
            foreach (MachineType type in MachineInfoWrapper.MachineTypeList)
            {
                if (labelRole.Text.Length > 1)
                {
                    labelRole.Text += ", ";
                }
                labelRole.Text += MachineTypeDescription.AsDisplayString(type);
            }
            if (IsThisMachine())
            {
                labelRole.Text = Resources.YourMachine + Environment.NewLine + labelRole.Text;
            }

            // The icon follows the first listed type. An empty list passes the enum's default
            // value.
            SetIcon(MachineInfoWrapper.MachineTypeList.FirstOrDefault());
        }

        /// <summary>
        /// Signed-in users see the controller status. Otherwise a grey symbol invites them to sign
        /// in.
        /// </summary>
        internal void AddSiteControllerSymbol(RecServerScData recordingServerData, bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                AddSiteControllerSymbol(recordingServerData);
            }
            else
            {
                AddSignInToEdgeHostSymbol();
            }
        }

        /// <summary>
        /// Machines that are not recording servers get no symbol, and scPictureBox keeps its
        /// designer visibility.
        /// </summary>
        internal void AddSiteControllerSymbol(Dictionary<string, RecServerScData> recordingServers, bool isLoggedIn)
        {
            if (MachineInfoWrapper.IsRecordingServer)
            {
                AddSiteControllerSymbol(GetCurrentRecordingServer(recordingServers), isLoggedIn);
            }
        }

        /// <summary>
        /// Checks in order: not found, unreachable, provisioned (synchronized or not), then
        /// unclaimed. Each colour is applied to a fresh grey image so tints never stack. For
        /// example, a found, reachable, provisioned controller with changes ends with the
        /// green-blue-dot image, the unsynchronized tooltip and EdgeHostNeedsUpdate true.
        /// </summary>
        private void AddSiteControllerSymbol(RecServerScData recordingServerData)
        {
            SiteController = recordingServerData;
            scPictureBox.Image = Resources.ScGrey;
            string toolTipText;

            if (!SiteController.SiteControllerFound)
            {
                EdgeHostNeedsUpdate = true;
                toolTipText = Resources.EdgeHostTooltipNotFound;
            }
            else if (SiteController.Unreachable)
            {
                scPictureBox.Image = ImageManipulator.Colorize(scPictureBox.Image, DraraDex.Red);
                toolTipText = Resources.EdgeHostUnreachable;
            }
            else if (SiteController.HasProvisionedSiteController)
            {
                scPictureBox.Image = ImageManipulator.Colorize(scPictureBox.Image, DraraDex.Green);
                toolTipText = Resources.EdgeHostTooltipRunning;

                if (SiteController.HasChanges)
                {
                    scPictureBox.Image = Resources.ScGreenBlueDot;
                    toolTipText = Resources.EdgeHostTooltipUnsynchronized;
                    EdgeHostNeedsUpdate = true;
                }
                else
                {
                    EdgeHostNeedsUpdate = false;
                }
            }
            else
            {
                scPictureBox.Image = ImageManipulator.Colorize(scPictureBox.Image, DraraDex.Yellow4);
                toolTipText = Resources.EdgeHostTooltipNotClaimed;
                EdgeHostNeedsUpdate = true;
            }

            siteControllerToolTip.SetToolTip(scPictureBox, toolTipText);
            scPictureBox.Visible = true;
        }

        /// <summary>
        /// Leaves SiteController and EdgeHostNeedsUpdate unchanged.
        /// </summary>
        private void AddSignInToEdgeHostSymbol()
        {
            scPictureBox.Image = Resources.ScGrey;
            siteControllerToolTip.SetToolTip(scPictureBox, Resources.SignInToManageEdgeHost);
            scPictureBox.Visible = true;
        }

        /// <summary>
        /// When the machine has IP addresses, a dictionary key is matched through
        /// DnsNameHelper.IsSameMachine. Otherwise the organization sites' Hostname is compared with
        /// the machine's host name, ignoring case. A null dictionary or no match returns a new
        /// empty record.
        /// </summary>
        private RecServerScData GetCurrentRecordingServer(Dictionary<string, RecServerScData> recordingServers)
        {
            if (recordingServers != null)
            {
                foreach (string key in recordingServers.Keys)
                {
                    if (MachineInfoWrapper.MachineData.IpAddresses.Any())
                    {
                        if (DnsNameHelper.IsSameMachine(key, MachineInfoWrapper.MachineData.IpAddresses))
                        {
                            return recordingServers[key];
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<string, RecServerScData> kvp in recordingServers)
                        {
                            // Skips entries whose organization or site data is missing, so the
                            // hostname comparison does not dereference null.
                            if (kvp.Value?.Organization?.Sites?.Sites != null)
                            {
                                if (kvp.Value.Organization.Sites.Hostname.ToLowerInvariant().Equals(MachineInfoWrapper.MachineData.HostName.ToLowerInvariant()) ||
                                    kvp.Value.Organization.Sites.Hostname.ToLowerInvariant().Equals(MachineInfoWrapper.MachineData.HostName.ToLowerInvariant()))
                                {
                                    return kvp.Value;
                                }
                            }
                        }
                    }
                }
            }
            return new RecServerScData();
        }

        /// <summary>
        /// Exact, case-sensitive match, so "SRV01" and "srv01" are treated as different machines.
        /// </summary>
        private bool IsThisMachine()
        {
            return Environment.MachineName == MachineInfoWrapper.MachineData.HostName;
        }

        /// <summary>
        /// Picks the first body-worn module, or the first Optimizer or OptimizerApp module. The row
        /// is added with an Unknown icon before the await, then the icon and tooltip are replaced
        /// when the status arrives. RowCount - 1 is the current empty row, and the increment opens
        /// the next one.
        /// </summary>
        private async Task AddModuleAsync(bool isBodyWorn)
        {
            Module module = isBodyWorn ? MachineInfoWrapper.Modules.FirstOrDefault(m => m.Type == ModuleType.TelvonexBodyWorn) : MachineInfoWrapper.Modules.FirstOrDefault(m => m.Type == ModuleType.Optimizer || m.Type == ModuleType.OptimizerApp);

            if (module != null)
            {
                Label moduleLabel = CreateModuleLabel(module);
                PictureBox moduleStatusIcon = CreateModuleIcon(ModuleVersionStatus.Unknown);

                tableLayoutDevices.Controls.Add(moduleStatusIcon, 0, tableLayoutDevices.RowCount - 1);
                tableLayoutDevices.Controls.Add(moduleLabel, 1, tableLayoutDevices.RowCount - 1);
                tableLayoutDevices.RowStyles.Add(new RowStyle(SizeType.Absolute, 26));
                tableLayoutDevices.RowCount++;

                ModuleVersionStatus versionStatus = await GetModuleVersionStatusAsync(module);
                moduleStatusIcon.Image = GetModuleIcon(versionStatus);
                SetIconToolTip(moduleStatusIcon, versionStatus);

                // Behind, Ahead and Unknown all count as outdated. The event fires only on the
                // first change from false to true.
                if (versionStatus != ModuleVersionStatus.UpToDate)
                {
                    if (!HasOutdatedModules)
                    {
                        HasOutdatedModules = true;
                        OnChanged?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// The text is the name followed by the version in brackets, for example "(1.2.3)".
        /// Body-worn modules add a status line. Clicking the label selects the card.
        /// </summary>
        private Label CreateModuleLabel(Module module)
        {
            Label lblText = new Label
            {
                AutoSize = true,
                Padding = new Padding(0, 5, 0, 0),
                Text = GetModuleLabel(module.Type) + " (" + module.Version + ")"
            };

            if (module.Type == ModuleType.TelvonexBodyWorn)
            {
                lblText.Text += Environment.NewLine + Resources.Status + ": " + module.Status;
            }

            lblText.Click += DeviceWithIcon_Click;
            return lblText;
        }

        /// <summary>
        /// Starts as the placeholder icon and is swapped once the version status is known. Clicking
        /// it also selects the card.
        /// </summary>
        private PictureBox CreateModuleIcon(ModuleVersionStatus versionStatus)
        {
            PictureBox iconControl = new PictureBox
            {
                AutoSize = true
            };
            iconControl.Image = GetModuleIcon(versionStatus);
            iconControl.Click += DeviceWithIcon_Click;

            return iconControl;
        }

        /// <summary>
        /// Ahead reuses the upgrade arrow turned upside down.
        /// </summary>
        private Image GetModuleIcon(ModuleVersionStatus versionStatus)
        {
            switch (versionStatus)
            {
                case ModuleVersionStatus.UpToDate:
                    return Resources.CheckGreen_18x18;
                case ModuleVersionStatus.Behind:
                    return Resources.Upgrade_18x18;
                case ModuleVersionStatus.Ahead:
                    Bitmap module = Resources.Upgrade_18x18;
                    module.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    return module;
                default:
                    return Resources.Unknown_16x16;
            }
        }

        /// <summary>
        /// Unknown module types get a localized fallback text.
        /// </summary>
        private string GetModuleLabel(ModuleType moduleType)
        {
            if (moduleType == ModuleType.Optimizer || moduleType == ModuleType.OptimizerApp)
            {
                return optimizerModule;
            }
            else if (moduleType == ModuleType.TelvonexBodyWorn)
            {
                return bodywornModule;
            }
            return Resources.UnknownModule;
        }

        /// <summary>
        /// Only Optimizer and body-worn modules are checked. OptimizerApp and other types return
        /// Unknown and so mark the card outdated.
        /// </summary>
        private async Task<ModuleVersionStatus> GetModuleVersionStatusAsync(Module moduleToCheck)
        {
            switch (moduleToCheck.Type)
            {
                case ModuleType.Optimizer:
                    return await GetOptimizerVersionStatusAsync(moduleToCheck);
                case ModuleType.TelvonexBodyWorn:
                    Version latestBodyWornVersion = await GetLatestVersionAsync(BodyWornVersionUrl);
                    return GetVersionStatus(moduleToCheck.Version, latestBodyWornVersion);
                default:
                    return ModuleVersionStatus.Unknown;
            }
        }

        /// <summary>
        /// The published version on the management server takes precedence. Settings.LatestVersion
        /// is used only when neither published location returned a usable version.
        /// </summary>
        private async Task<ModuleVersionStatus> GetOptimizerVersionStatusAsync(Module moduleToCheck)
        {
            Version publishedVersion = await GetPublishedOptimizerVersionAsync();

            // A major version of 0 means neither published file gave a usable version, since
            // GetLatestVersionAsync returns 0.0 on any failure.
            if (publishedVersion.Major != 0)
            {
                // On the host itself, when a management server exists, the module is reported up
                // to date without comparing versions.
                if (IsThisMachine() && new PublishVersionService().ManagementServerExists)
                {
                    return ModuleVersionStatus.UpToDate;
                }

                return GetVersionStatus(moduleToCheck.Version, publishedVersion);
            }

            return GetVersionStatus(moduleToCheck.Version, Settings.LatestVersion);
        }

        [Localizable(false)]
        private async Task<Version> GetPublishedOptimizerVersionAsync()
        {
            // Builds the URL from the master site's server URI, the relative path and ver.txt.
            Uri serverAddress = EnvironmentManager.Instance.MasterSite.ServerId.Uri;
            string publishedVersionUrl = $"{serverAddress}{PublishedRelativeUrl}ver.txt";
            Version publishedVersion = await GetLatestVersionAsync(publishedVersionUrl);

            // Falls back to the admin location only on a major version of 0. The second result is
            // returned even if it is 0 too.
            if (publishedVersion.Major == 0)
            {
                publishedVersionUrl = $"{serverAddress}{PublishedAdminRelativeUrl}ver.txt";
                publishedVersion = await GetLatestVersionAsync(publishedVersionUrl);
            }

            return publishedVersion;
        }

        /// <summary>
        /// A major version of 0 on either side gives Unknown. Otherwise the ordinary Version
        /// comparison applies: 2.1 against 2.3 gives Behind, and 3.0 against 2.9 gives Ahead.
        /// </summary>
        private ModuleVersionStatus GetVersionStatus(Version currentVersion, Version latestVersion)
        {
            if (currentVersion.Major == 0 || latestVersion.Major == 0)
            {
                return ModuleVersionStatus.Unknown;
            }
            else if (currentVersion < latestVersion)
            {
                return ModuleVersionStatus.Behind;
            }
            else if (currentVersion > latestVersion)
            {
                return ModuleVersionStatus.Ahead;
            }
            else
            {
                return ModuleVersionStatus.UpToDate;
            }
        }

        /// <summary>
        /// The task is stored before it is awaited, so a later call for the same URL reuses the
        /// running or finished task. The download runs on the thread pool.
        /// </summary>
        private async Task<Version> GetLatestVersionAsync(string url)
        {
            if (LatestVersionTasks.TryGetValue(url, out Task<Version> task))
            {
                return await task;
            }

            task = Task.Run(() =>
            {
                try
                {
                    // Uses the system proxy settings. Any exception or unparsable text yields
                    // version 0.0 rather than an error.
                    WebClient client = new WebClient { Proxy = WebRequest.GetSystemWebProxy() };
                    string text = client.DownloadString(url);
                    return Version.TryParse(text, out Version latestVersion) ? latestVersion : new Version();
                }
                catch (Exception)
                {
                    return new Version();
                }
            });
            LatestVersionTasks[url] = task;

            return await task;
        }

        /// <summary>
        /// Behind and Ahead have their own texts. Every other status, Unknown included, takes the
        /// last branch.
        /// </summary>
        private void SetIconToolTip(Control control, ModuleVersionStatus versionStatus)
        {
            ToolTip toolTip = new ToolTip();

            if (versionStatus == ModuleVersionStatus.Behind)
            {
                toolTip.SetToolTip(control, Resources.ModuleBehind);
            }
            else if (versionStatus == ModuleVersionStatus.Ahead)
            {
                toolTip.SetToolTip(control, Resources.ModuleAhead);
            }
            else
            {
                toolTip.SetToolTip(control, Resources.ModuleUpToDate);
            }
        }

        //Setup
        private void SetupForm()
        {
            BackColor = Color.Transparent;
            Margin = new Padding(15);

            AddListeners(labelRole);
            AddListeners(machineTypeIcon);
            AddListeners(labelMachineName);
            AddListeners(panelBorderFrame);
            AddListeners(tableLayoutDevices);
            AddListeners(scPictureBox);
            AddListeners(tableLayoutPanel1);
            AddListeners(backPanel);

            SetPanelIconColor(iconDefaultColor);
            backPanel.BackColor = panelDefaultColor;

            SetupDevicePanel();
            SetLabelsWithColor(DraraDex.Grey10);
            SetToolTipText();

            panelBorderFrame.BackColor = borderDefaultColor;
        }

        private void AddListeners(Control control)
        {
            control.MouseEnter += DeviceWithIcon_Enter;
            control.MouseLeave += DeviceWithIcon_Leave;
            control.Click += DeviceWithIcon_Click;
        }

        /// <summary>
        /// AutoScroll is turned off while the horizontal maximum is zeroed and the vertical bar is
        /// hidden, then turned back on.
        /// </summary>
        private void SetupDevicePanel()
        {
            DevicePanel.HorizontalScroll.Maximum = 0;
            DevicePanel.AutoScroll = false;
            DevicePanel.VerticalScroll.Visible = false;
            DevicePanel.AutoScroll = true;
            DevicePanel.Click += DeviceWithIcon_Click;
        }

        /// <summary>
        /// Copies the current name and role text into tooltips, so later text changes are not
        /// reflected.
        /// </summary>
        private void SetToolTipText()
        {
            ToolTip tt = new ToolTip();
            tt.SetToolTip(labelMachineName, labelMachineName.Text);
            tt.SetToolTip(labelRole, labelRole.Text);
        }

        //UI logic
        private void UpdateSelectionUI()
        {
            if (isSelected)
            {
                backPanel.BackColor = panelSelectedColor;
                SetPanelIconColor(iconSelectedColor);
                panelBorderFrame.BackColor = borderSelectedColor;
            }
            else
            {
                backPanel.BackColor = panelDefaultColor;
                SetPanelIconColor(iconDefaultColor);
                panelBorderFrame.BackColor = borderDefaultColor;
            }
        }

        //Eventhandlers
        private void DeviceWithIcon_Click(object sender, EventArgs e)
        {
            try
            {
                IsSelected = true;
                IsSelectedChanged?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        //Some graphics logic
        private void SetPanelIconColor(Color color)
        {
            machineTypeIcon.Image = ImageManipulator.Colorize(machineTypeIcon.Image, color);
        }

        /// <summary>
        /// The exact type check skips controls derived from Label.
        /// </summary>
        private void ColorAllLabels(Control.ControlCollection collection, Color color)
        {
            foreach (object obj in collection)
            {
                if (obj.GetType() == typeof(Label))
                {
                    ((Label)obj).ForeColor = color;
                }
            }
        }

        /// <summary>
        /// Covers both child collections plus the two header labels.
        /// </summary>
        private void SetLabelsWithColor(Color color)
        {
            ColorAllLabels(DevicePanel.Controls, color);
            ColorAllLabels(tableLayoutDevices.Controls, color);
            labelMachineName.ForeColor = color;
            labelRole.ForeColor = color;
        }

        /// <summary>
        /// The hover colour depends on the selection state, and the leave handler restores the
        /// matching plain colour.
        /// </summary>
        private void DeviceWithIcon_Enter(object sender, EventArgs e)
        {
            if (!isSelected)
            {
                backPanel.BackColor = panelDefaultHoverColor;
            }
            else
            {
                backPanel.BackColor = panelSelectedHoverColor;
            }
        }

        private void DeviceWithIcon_Leave(object sender, EventArgs e)
        {
            if (!isSelected)
            {
                backPanel.BackColor = panelDefaultColor;
            }
            else
            {
                backPanel.BackColor = panelSelectedColor;
            }
        }

        /// <summary>
        /// Releases the component container, which may be null, and the site-controller tooltip
        /// before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                siteControllerToolTip?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: layout is suspended while children are added and resources applied,
        /// then resumed. In tableLayoutPanel1, row 0 holds the name and the edge-host icon, row 1
        /// the role, and row 2 the module table spanning both columns.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MachineInfoPanel));
            panelBorderFrame = new Panel();
            backPanel = new Panel();
            machineTypeIcon = new PictureBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            scPictureBox = new PictureBox();
            tableLayoutDevices = new TableLayoutPanel();
            labelMachineName = new Label();
            labelRole = new Label();
            DevicePanel = new Panel();
            panelBorderFrame.SuspendLayout();
            backPanel.SuspendLayout();
            ((ISupportInitialize)machineTypeIcon).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)scPictureBox).BeginInit();
            SuspendLayout();
            // 
            // panelBorderFrame
            // 
            panelBorderFrame.BackColor = Color.White;
            panelBorderFrame.Controls.Add(backPanel);
            resources.ApplyResources(panelBorderFrame, "panelBorderFrame");
            panelBorderFrame.Name = "panelBorderFrame";
            // 
            // backPanel
            // 
            backPanel.Controls.Add(machineTypeIcon);
            backPanel.Controls.Add(tableLayoutPanel1);
            backPanel.Controls.Add(DevicePanel);
            resources.ApplyResources(backPanel, "backPanel");
            backPanel.Name = "backPanel";
            // 
            // machineTypeIcon
            // 
            machineTypeIcon.Image = Resources.AddCircle_Hover_24x24;
            resources.ApplyResources(machineTypeIcon, "machineTypeIcon");
            machineTypeIcon.Name = "machineTypeIcon";
            machineTypeIcon.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = Color.Transparent;
            tableLayoutPanel1.Controls.Add(scPictureBox, 1, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutDevices, 0, 2);
            tableLayoutPanel1.Controls.Add(labelMachineName, 0, 0);
            tableLayoutPanel1.Controls.Add(labelRole, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // scPictureBox
            // 
            resources.ApplyResources(scPictureBox, "scPictureBox");
            scPictureBox.Image = Resources.ScGrey;
            scPictureBox.Name = "scPictureBox";
            scPictureBox.TabStop = false;
            // 
            // tableLayoutDevices
            // 
            resources.ApplyResources(tableLayoutDevices, "tableLayoutDevices");
            tableLayoutDevices.BackColor = Color.Transparent;
            tableLayoutPanel1.SetColumnSpan(tableLayoutDevices, 2);
            tableLayoutDevices.Name = "tableLayoutDevices";
            // 
            // labelMachineName
            // 
            resources.ApplyResources(labelMachineName, "labelMachineName");
            labelMachineName.Name = "labelMachineName";
            // 
            // labelRole
            // 
            resources.ApplyResources(labelRole, "labelRole");
            labelRole.Name = "labelRole";
            // 
            // DevicePanel
            // 
            resources.ApplyResources(DevicePanel, "DevicePanel");
            DevicePanel.Name = "DevicePanel";
            // 
            // MachineInfoPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Silver;
            Controls.Add(panelBorderFrame);
            Name = "MachineInfoPanel";
            panelBorderFrame.ResumeLayout(false);
            backPanel.ResumeLayout(false);
            backPanel.PerformLayout();
            ((ISupportInitialize)machineTypeIcon).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)scPictureBox).EndInit();
            ResumeLayout(false);
        }
    }
}
