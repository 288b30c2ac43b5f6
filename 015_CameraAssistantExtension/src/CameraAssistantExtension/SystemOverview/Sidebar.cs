/*
 * Shows one machine's overview in a sidebar: three heading panels list its services, modules and
 * sessions, and a fourth panel holds one site-controller control at a time, chosen by login state
 * and by the site-controller data matched to the machine. Callers fill SiteControllers before
 * calling SetSiteControllerInfo, because the match is looked up there. Clicks in the child
 * controls are passed on through the sidebar's own events, so the host handles claiming, adding
 * devices and sign-in. SidebarHeadingPanel does the row building: each AddControl call replaces
 * the panel's content, and AddObjectsOrHidePanel hides a panel that gets no rows.
 */
using CameraAssistantExtension.SystemOverview.Private;
using CameraAssistantExtension.SystemOverview.SiteController.Data;
using CameraAssistantExtension.SystemOverview.SiteController.Data.Json.OrganizationV3;
using CameraAssistantExtension.SystemOverview.SiteController.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.SystemControl;

namespace CameraAssistantExtension.SystemOverview
{
    internal partial class Sidebar : UserControl
    {
        /// <summary>
        /// Kept so that GoBackHandler can rebuild the organization list after the
        /// create-organization view has replaced it.
        /// </summary>
        List<Item> organisationList = new List<Item>();

        public Sidebar() {
            this.InitializeComponent();
            // Set here at runtime, so it overrides any colour the resources give the machine
            // label.
            labelMachineSidebar.ForeColor = Telvonex.OptimizerCommon.UI.Util.DraraDex.Grey7;
        }

        /// <summary>
        /// SiteControllerClaimInitiated is raised when an organization is chosen and when the
        /// create-organization control asks to create one. The sender is that child control, not
        /// the sidebar. OpenLoginDialog uses the sidebar as sender.
        /// </summary>
        public event EventHandler SiteControllerClaimInitiated;
        public event EventHandler AddDevicesToSc;
        public event EventHandler OpenLoginDialog;

        /// <summary>
        /// Keyed by host name or address, since GetSiteController tests each key against the
        /// machine's IP addresses. A null or empty dictionary makes every lookup return an empty
        /// RecServerScData.
        /// </summary>
        public Dictionary<string, RecServerScData> SiteControllers { get; set; }

        /// <summary>
        /// Each call builds a new OrganizationControl with fresh handlers, and AddControl drops
        /// whatever the site-controller panel held before, so only one view is ever shown there.
        /// </summary>
        public void ShowOrganizationControl(List<Item> organizations) {
            organisationList = organizations;
            var organizationControl = new OrganizationControl();
            organizationControl.ContinueEvent += OrganizationSelected;
            organizationControl.CreateOrganizationEvent += CreateOrganization;
            organizationControl.SetOrganizations(organisationList);
            this.siteControllerPanel.AddControl(organizationControl);
        }

        /// <summary>
        /// Removes the content but does not change Visible, so the panel title stays on screen.
        /// </summary>
        public void HideOrganizationControl() {
            this.siteControllerPanel.ClearItems();
        }

        /// <summary>
        /// A heading panel whose list gives no rows is hidden. The machine label is shown again
        /// here after ClearPanels hid it.
        /// </summary>
        internal void SetMachineInfo(MachineInfoWrapper machineData) {
            serviceHeadingPanel.AddObjectsOrHidePanel(machineData.Services);
            moduleHeadingPanel.AddObjectsOrHidePanel(machineData.Modules);
            sessionHeadingPanel.AddObjectsOrHidePanel(machineData.Sessions);
            labelMachineSidebar.Text = machineData.MachineData.DisplayName;
            labelMachineSidebar.Visible = true;
        }

        /// <summary>
        /// Never returns null: when nothing matches, the result is a freshly built RecServerScData.
        /// </summary>
        internal RecServerScData GetSiteController(Machine machine) {
            var siteController = new RecServerScData();
            if (SiteControllers == null || !SiteControllers.Any())
                return siteController;

            // If the machine has any IP address, only the address match is tried. The host name is
            // not consulted even when no key matches, and the loop keeps the first key that
            // matches.
            if (machine.IpAddresses.Any()) {
                foreach (var hostKey in SiteControllers.Keys) {
                    if (DnsNameHelper.IsSameMachine(hostKey, machine.IpAddresses)) {
                        siteController = SiteControllers[hostKey];
                        break;
                    }
                }

                return siteController;
            }

            // Host names are compared lower-cased, so "CAM-01" matches "cam-01". Entries with a
            // null organization, site list or host name are skipped. There is no break, so a later
            // match overwrites an earlier one.
            var hostName = machine.HostName.ToLowerInvariant();
            foreach (var kvp in SiteControllers) {
                if (kvp.Value?.Organization?.Sites?.Sites == null || kvp.Value.Organization.Sites.Hostname == null)
                    continue;

                if (kvp.Value.Organization.Sites.Hostname.ToLowerInvariant().Equals(hostName)) {
                    siteController = kvp.Value;
                }
            }

            return siteController;
        }

        /// <summary>
        /// There are three outcomes: signed out shows a sign-in prompt; signed in with a
        /// provisioned site controller shows the add-devices control; signed in with no site
        /// controller found shows the not-installed control. Signed in with a site controller that
        /// is found but not provisioned adds nothing, so the panel keeps its previous content and
        /// visibility.
        /// </summary>
        internal void SetSiteControllerInfo(Machine machine, bool isLoggedIn, List<Telvonex.OptimizerCommon.Util.Device> notAddedMilestoneDevices = null) {
            var siteController = GetSiteController(machine);
            var stringList = new List<(string, string)>();

            if (isLoggedIn) {
                if (siteController.HasProvisionedSiteController) {
                    ViewProvisionedSitecontroller(stringList, siteController, notAddedMilestoneDevices);
                } else if (!siteController.SiteControllerFound) {
                    ViewNoSiteController(stringList, machine);
                }
            } else {
                ViewNotLoggedIn();
            }
        }

        /// <summary>
        /// Only hides the panels. Their controls stay until the next AddControl or
        /// AddObjectsOrHidePanel clears them and shows the panel again.
        /// </summary>
        internal void ClearPanels() {
            serviceHeadingPanel.HidePanels();
            moduleHeadingPanel.HidePanels();
            sessionHeadingPanel.HidePanels();
            siteControllerPanel.HidePanels();
            labelMachineSidebar.Visible = false;
        }

        /// <summary>
        /// Only the service panel's top border and the label bar take the colour. The other heading
        /// panels keep their designer colour.
        /// </summary>
        internal void SetBackgroundColor(Color dividerAndBarColor) {
            panel3.BackColor = dividerAndBarColor;
            serviceHeadingPanel.SetColor(dividerAndBarColor);
        }

        private void ViewNotLoggedIn() {
            var control = new SignInPromptControl();
            // The handler re-raises the request with the sidebar as sender, so subscribers never
            // see the prompt control itself.
            control.OnSignInRequested += (s, e) => OpenLoginDialog?.Invoke(this, e);
            siteControllerPanel.AddControl(control);
        }

        private void ViewNoSiteController(List<(string, string)> stringList, Machine machine) {
            var noScInstalled = new NoSiteControllerInstalledControl() {Machine = machine};
            siteControllerPanel.AddControl(noScInstalled);
        }

        /// <summary>
        /// The device list may be null, and it is handed on unchanged to AddDevices.
        /// </summary>
        private void ViewProvisionedSitecontroller(List<(string, string)> stringList, RecServerScData recServerScData, List<Telvonex.OptimizerCommon.Util.Device> notAddedMilestoneDevices = null) {
            var addDevices = new AddDevices();
            addDevices.AddDevicesToMilestone += AddDevicesToSC;
            addDevices.ScData = recServerScData;
            addDevices.NotAddedDeviceList = notAddedMilestoneDevices;
            siteControllerPanel.AddControl(addDevices);
        }

        private void AddDevicesToSC(object sender, EventArgs e) {
            // The original sender is kept, but the arguments are replaced with EventArgs.Empty.
            AddDevicesToSc?.Invoke(sender, EventArgs.Empty);
        }

        private void CreateOrganizationHandler(object sender, EventArgs e) {
            // Only requests coming from a CreateOrganizationControl are passed on as a claim.
            if (sender is CreateOrganizationControl) {
                SiteControllerClaimInitiated?.Invoke(sender, e);
            }
        }

        private void GoBackHandler(object sender, EventArgs e) {
            // Rebuilds the list view from the stored organisationList, since the create view
            // replaced the old control.
            ShowOrganizationControl(organisationList);
        }

        private void CreateOrganization(object sender, EventArgs e) {
            var createOrganizationControl = new CreateOrganizationControl();
            createOrganizationControl.CreateOrganizationHandler += CreateOrganizationHandler;
            createOrganizationControl.GoBackEvent += GoBackHandler;
            siteControllerPanel.AddControl(createOrganizationControl);
        }

        private void OrganizationSelected(object sender, EventArgs e) {
            // The organization choice is forwarded as is. Any data about which organization was
            // chosen travels in sender or e.
            SiteControllerClaimInitiated?.Invoke(sender, e);
        }
    }

    internal partial class SidebarHeadingPanel : UserControl
    {
        public SidebarHeadingPanel() {
            this.InitializeComponent();
            this.labelPanelTitle.ForeColor = Telvonex.OptimizerCommon.UI.Util.DraraDex.Grey7;
        }

        [Localizable(true)]
        [Description("Panel title")]
        [Category("Data")]
        public string PanelTitle {
            get => this.labelPanelTitle.Text;
            set => this.labelPanelTitle.Text = value;
        }

        /// <summary>
        /// Only the top border strip changes colour; the title and the rows keep theirs.
        /// </summary>
        public void SetColor(Color color) {
            this.panelBorderTop.BackColor = color;
        }

        public void HidePanels() {
            this.Visible = false;
        }

        public void ClearItems() {
            this.tableLayoutPanel.Controls.Clear();
        }

        /// <summary>
        /// Clears the panel first, so it holds at most this one control. The control is made 20
        /// pixels narrower than the table and sits 6 pixels below the title. The panel is then
        /// shown.
        /// </summary>
        public void AddControl(Control control) {
            this.ClearItems();
            control.Margin = new Padding(0, 6, 0, 0);
            control.Width = this.tableLayoutPanel.Width - 20;
            this.tableLayoutPanel.Controls.Add(control);
            this.Visible = true;
        }
        /// <summary>
        /// Rows are built only for ServiceInfo, Module and Session lists; any other element type
        /// adds nothing and hides the panel. Service names are deduplicated, while module rows are
        /// added even when the item is null. An empty list also hides the panel.
        /// </summary>
        public void AddObjectsOrHidePanel<T>(List<T> listWithObjects) {
            this.ClearItems();
            var t = typeof(T);
            var panelHasAddedRow = false;

            var uniqueNames = new List<string>();
            foreach (var obj in listWithObjects) {
                if (t == typeof(ServiceInfo)) {
                    var service = obj as ServiceInfo;

                    var objectName = service?.Name;
                    if (service != null && !uniqueNames.Contains(objectName)) {
                        uniqueNames.Add(objectName);
                        this.AddSubLabel(objectName);
                        panelHasAddedRow = true;
                    }
                }

                if (t == typeof(Module)) {
                    var module = obj as Module;
                    this.AddSubLabel(module?.Name);
                    panelHasAddedRow = true;
                }

                if (t == typeof(Session)) {
                    var session = obj as Session;
                    // Standalone and Service sessions are left out; a null type passes this
                    // filter and is shown as an empty type.
                    if (this.ShowSession(session?.Type)) {
                        this.AddSubLabel(session?.User, this.GetSessionType(session?.Type ?? string.Empty));
                        panelHasAddedRow = true;
                    }
                }
            }
            this.Visible = panelHasAddedRow;
        }

        [Localizable(false)]
        private bool ShowSession(string sessionType) {
            // Comparison is exact and case-sensitive, so "standalone" would still be shown.
            return sessionType != "Standalone" && sessionType != "Service";
        }

        [Localizable(false)]
        private string GetSessionType(string sessionType) {
            var newSessionType = sessionType;
            // Uses a substring test, so "SmartClientSession" becomes "Smart Client". Any type that
            // contains neither word is shown unchanged.
            if (sessionType.Contains("SmartClient")) {
                newSessionType = "Smart Client";
            } else if (sessionType.Contains("Administration")) {
                newSessionType = "Management Client";
            }
            return newSessionType;
        }

        private void AddSubLabel(string firstCol, string secondLine = "", string secondCol = "") {
            // Every call in this class leaves secondCol empty, so each label gets the full table
            // width. A second column would split it into two halves.
            var width = string.IsNullOrEmpty(secondCol) ? this.tableLayoutPanel.Width : this.tableLayoutPanel.Width / 2;

            // The row index used below is the new count: a table at RowCount 2 becomes 3, and the
            // label goes in row 3.
            this.tableLayoutPanel.RowCount += 1;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            this.tableLayoutPanel.Controls.Add(this.CreateLabel(firstCol, width, secondLine), 0, this.tableLayoutPanel.RowCount);
            if (!string.IsNullOrEmpty(secondCol)) {
                this.tableLayoutPanel.Controls.Add(this.CreateLabel(secondCol, width), 1, this.tableLayoutPanel.RowCount);
            }
        }

        /// <summary>
        /// A zero height in MaximumSize leaves the height unbounded. With AutoSize on, the text
        /// wraps at the given width and the label grows downward. For a user "operator" and type
        /// "SmartClientSession", the text is "operator  Smart Client" followed by a newline.
        /// </summary>
        private Label CreateLabel(string line1, int width, string line2 = "") {
            var label = new Label() {
                MaximumSize = new Size(width, 0),
                ForeColor = Telvonex.OptimizerCommon.UI.Util.DraraDex.Grey7,
                AutoSize = true,
                Padding = new Padding(0, 10, 50, 0),
                Text = line1 + "  " + line2 + Environment.NewLine
            };
            return label;
        }
    }
}
