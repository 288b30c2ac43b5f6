/*
 * Edits a siren action parameter: the user picks output devices whose model matches a prefix,
 * chooses start or stop, then picks a profile that every chosen device has. Changing devices
 * clears the chosen profile and reloads the profile list asynchronously. The reload queries each
 * device, keeps only the profile names shared by all of them, and fills both the list and the data
 * grid. Choosing a profile stores its name, regenerates GeneratedName and Description, and raises
 * RequiresSaving. IsCompleteChanged is also raised when a profile is chosen for the first time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Siren;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.ActionManager.Services;
using CameraAssistantExtension.ActionManager.Siren;
using CameraAssistantExtension.ActionManager.UI.Parameters.Siren.Parameters;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI.Parameters.Siren
{
    public class SirenParameterControl : UserControl, IParameterControl
    {
        /// <summary>
        /// Null when the assigned IParameter is not a SirenParameter; the selection handlers below
        /// use it without a null check.
        /// </summary>
        private SirenParameter parameter;
        private TableLayoutPanel tableLayoutPanel1;
        private DeviceSelectionControl deviceSelection;
        private ListParamSelectionControl controlSelection;
        private SirenDataGridUserControl sirenDataGridUserControl;
        private Panel panel1;
        private Label selectDevicesLabel;
        private Telvonex.OptimizerCommon.UI.Controls.TwoStateButton methodSelection;

        [Localizable(false)]
        private readonly string sirenModelPrefix = "TELVONEX D4";

        private IContainer components = null;

        public event EventHandler RequiresSaving;
        public event EventHandler IsCompleteChanged;

        /// <summary>
        /// Overrides designer defaults, such as the button texts and the null DeviceFilter, after
        /// InitializeComponent. Parameter is assigned last so that every control and handler exists
        /// before the setter starts a reload.
        /// </summary>
        public SirenParameterControl(IParameter parameter, string description = "")
        {
            InitializeComponent();
            this.Description = description;

            this.methodSelection.TextLeft = Properties.Resources.SirenActionStart;
            this.methodSelection.TextRight = Properties.Resources.SirenActionStop;

            this.deviceSelection.KindFilter = new List<Guid> { Kind.Output };
            this.deviceSelection.DeviceFilter = this.sirenModelPrefix;

            this.controlSelection.ListIcon = Resources.TelvonexDevices_16x16;
            // Exceptions from a selection are tracked and swallowed so they do not escape the UI
            // event.
            this.controlSelection.ListItemSelected += (o, e) =>
            {
                try
                {
                    this.ListItemSelected();
                    
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };

            this.deviceSelection.DevicesSelected += DevicesSelected;

            this.Dock = DockStyle.Fill;

            this.deviceSelection.Click += (o, e) => OnClick(e);
            this.methodSelection.SelectionChanged += this.MethodSelected;
            this.controlSelection.Click += (o, e) => OnClick(e);
            // The reload task is handed to Track with a label rather than awaited here.
            this.controlSelection.RefreshList += (o, e) => ReloadProfileListAsync().Track(Tracker.Instance,  "Refresh profile list");
            this.Parameter = parameter;
        }

        public IParameter Parameter
        {
          get => this.parameter;
            // Controls are filled only when the parameter has at least one siren; otherwise the
            // profile list keeps its designer status of NotInitialized.
            private set
            {
                this.parameter = value as SirenParameter;
                                
                if (this.parameter?.Sirens?.Any() == true)
                {
                    this.deviceSelection.SelectedDeviceFqids = this.parameter.Sirens;
                    // Start maps to the left button state and Stop to the right.
                    this.methodSelection.LeftSelected = this.parameter.Method == SirenMethod.Start;
                    ReloadProfileListAsync().Track(Tracker.Instance,  "Load profile list");
                }
            }
        }

        /// <summary>
        /// Choosing devices is not enough; the parameter is complete only once a profile name is
        /// stored.
        /// </summary>
        public bool IsComplete => !string.IsNullOrEmpty(this.parameter?.ProfileName);

        [Localizable(false)]
        public Dictionary<string, string> TrackingProperties => new Dictionary<string, string>
        {
            { "ProfileName", this.parameter?.ProfileName ?? string.Empty }
        };
        
        [Localizable(false)]
        public Dictionary<string, double> TrackingMetrics => new Dictionary<string, double>
        {
            {"DeviceCount", this.parameter?.Sirens?.Count ?? 0 }
        };

        public string GeneratedName { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// Builds up to three sections from the selected profile (description, light and siren)
        /// joined by "|". For example, description "Alarm" and light pattern P with colors Red and
        /// Blue at priority 2 give "[Desc:] Alarm|[Light:]P Red Blue, [Priority:] 2", with the
        /// labels taken from resources.
        /// </summary>
        private string Info
        {
            get
            {
                Profile actionSettings = (this.controlSelection.SelectedParamObject as Profile);
                string description = !string.IsNullOrEmpty(actionSettings?.Description) ? ("[" + Resources.SirenDescription + ":] " + actionSettings?.Description) : string.Empty;
                string colors;
                if (actionSettings?.Light != null)
                {
                    description += !string.IsNullOrEmpty(description) ? "|" : string.Empty;
                    colors = string.Empty;

                    // Colors are appended only when the list is non-empty, with a leading space
                    // separating them from the pattern.
                    if (actionSettings?.Light?.Colors != null && (actionSettings != null && actionSettings.Light?.Colors.Count != 0))
                    {
                        colors = " " + string.Join(" ", actionSettings?.Light?.Colors);
                    }
                    description += ("[" + Resources.SirenLight + ":]" + actionSettings?.Light?.Pattern + colors + ", [" + Resources.SirenPriority + ":] " + actionSettings?.Light?.Priority);
                }

                if (actionSettings?.Siren != null)
                {
                    // The separator is added only when an earlier section produced text, so the
                    // result never starts with "|".
                    description += !string.IsNullOrEmpty(description) ? "|" : string.Empty;
                    description += ("[" + Resources.SirenPattern + ":] " + actionSettings?.Siren?.Pattern + "[" + Resources.SirenPriority + ":] " + actionSettings?.Light?.Priority);
                }

                return description;
            }
        }
        /// <summary>
        /// The profile name is cleared because the old profile may not exist on every device in the
        /// new set. IsCompleteChanged is raised on every device change, even if no profile was set.
        /// </summary>
        private void DevicesSelected(
            object sender,
            EventArgs e)
        {
            this.parameter.Sirens = this.deviceSelection.SelectedDeviceFqids;
            this.parameter.ProfileName = null;
            this.IsCompleteChanged?.Invoke(this, EventArgs.Empty);
            ReloadProfileListAsync().Track(Tracker.Instance,  "Load profile list");
            
        }
        /// <summary>
        /// The name is regenerated and saving requested only if a profile is already chosen.
        /// Description is left alone because it does not depend on the method.
        /// </summary>
        private void MethodSelected(
            object sender,
            EventArgs e)
        {
            try
            {
                this.parameter.Method = this.methodSelection.LeftSelected ?
                    SirenMethod.Start : SirenMethod.Stop;

                if (this.parameter.ProfileName != null)
                {
                    this.GenerateName();
                    this.RequiresSaving?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ListItemSelected()
        {
            string lastGeneratedProfile = null;
            // The previous name is captured before it is overwritten so the null-to-set transition
            // can be detected below.
            lastGeneratedProfile = this.parameter.ProfileName;
            // The cast holds because SirenParameterListItem stores the profile name as its value.
            this.parameter.ProfileName = (string)this.controlSelection.SelectedParamValue;
            this.GenerateName();
            this.GenerateDescription();
            this.sirenDataGridUserControl.UpdateData(this.parameter.ProfileName, this.deviceSelection.SelectedDevices);
            this.RequiresSaving?.Invoke(this, EventArgs.Empty);

            // Switching from one profile to another does not raise IsCompleteChanged; only the
            // first choice does.
            if (lastGeneratedProfile == null &&
                this.parameter.ProfileName != null)
            {
                this.IsCompleteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// One device uses its own name; any other count, including zero, uses the SirenCount
        /// format, so three devices give that format filled with 3. The profile name falls back to
        /// empty when nothing is selected.
        /// </summary>
        private void GenerateName()
        {
            List<Item> devices = this.deviceSelection.SelectedDevices;
            string deviceName = devices.Count == 1 ?
                devices.First().Name : string.Format(Resources.SirenCount, devices.Count);

            string strobeSirenProfileName = (this.controlSelection.SelectedParamObject as Profile)?.Name ?? string.Empty;
            string actionText = methodSelection.LeftSelected ? Resources.SirenProfileRun : Resources.SirenProfileStop;
            this.GeneratedName = String.Format(Resources.SirenPresetNameDefault, actionText, strobeSirenProfileName, deviceName);
        }

        private void GenerateDescription()
        {
            List<Item> devices = this.deviceSelection.SelectedDevices;

            // With one device, the profile Info is followed by the device name; with several, only
            // the comma-joined names appear. For example, devices "A" and "B" give "[Plural:] A,
            // B". No devices yields an empty string.
            if (devices != null && devices.Any() && this.Info != null)
            {
                string deviceNames = string.Join(", ", devices.Select(
                c => c.Name));

                this.Description = devices.Count == 1 ?
                    $"{this.Info}|[{Resources.StrobeSiren}:] {deviceNames}" : $"[{Resources.StrobeSirenPlural}:] {deviceNames}";
            }
            else
            {
                this.Description = string.Empty;
            }
        }

        /// <summary>
        /// Sets the Loading status, then rebuilds the profile list. SirenAPIException and
        /// DeviceDriverException set the Error status; other exceptions escape into the task passed
        /// to Track. With no sirens, the list and grid are cleared and the status returns to
        /// NotInitialized.
        /// </summary>
        private async Task ReloadProfileListAsync()
        {

            if (this.parameter?.Sirens?.Any() == true)
            {
                this.UpdateStatus(ParameterListStatus.Loading);
                try
                {

                    List<IGrouping<string, DeviceProfile>> profilesFqid = await this.GetJointProfilesAsync(this.parameter.Sirens);
                    this.sirenDataGridUserControl.ProfilesFqid = profilesFqid;
                    // One list entry per shared profile name, using the first device's copy. The
                    // grid receives the full groups so it can show each device's data.
                    List<ParameterListItem> profileList = profilesFqid.Select(g => g.First()).Select(p => new SirenParameterListItem(p.Profile)).Cast<ParameterListItem>().ToList();
                    this.controlSelection.SetParamListItems(profileList);

                    // A stored profile name is reselected after the list is replaced so the
                    // previous choice survives a reload.
                    if (!string.IsNullOrEmpty(this.parameter.ProfileName))
                    {
                        this.controlSelection.SelectedParamValue = this.parameter.ProfileName;
                        this.sirenDataGridUserControl.UpdateData(this.parameter.ProfileName, this.deviceSelection.SelectedDevices);
                    }
                    else
                    {
                        this.sirenDataGridUserControl.Clear();
                    }
                }
                catch (SirenAPIException ex)
                {
                    Log.Error(ex.Message);
                    this.UpdateStatus(ParameterListStatus.Error);
                }
                catch (DeviceDriverException)
                {
                    this.UpdateStatus(ParameterListStatus.Error);
                }

            }
            else
            {
                this.controlSelection.SetParamListItems(new List<ParameterListItem>());
                this.sirenDataGridUserControl.Clear();
                this.UpdateStatus(ParameterListStatus.NotInitialized);
            }

        }

        /// <summary>
        /// Queries all devices concurrently and waits for every query; one failure fails the whole
        /// call. Results are grouped by profile name, and only groups as large as the device count
        /// are kept. For example, if A has X and Y, B has X, and C has X and Y, then X (3 entries)
        /// is kept and Y (2 entries) is dropped. A null list returns an empty list.
        /// </summary>
        private async Task<List<IGrouping<string, DeviceProfile>>> GetJointProfilesAsync(List<FQID> fqidList)
        {
            if (fqidList == null)
            {
                return new List<IGrouping<string, DeviceProfile>>();
            }

            ISirenActionService sirenActionService = new SirenActionService();
            IEnumerable<Task<IEnumerable<DeviceProfile>>> taskList =
                fqidList.Select(fqid =>
                    sirenActionService.GetProfilesAsync(fqid)
                );


            IEnumerable<DeviceProfile>[] taskResults = await Task.WhenAll(taskList);

            List<IGrouping<string, DeviceProfile>> commonProfiles = taskResults
                .SelectMany<IEnumerable<DeviceProfile>, DeviceProfile>(profileFqid => profileFqid)
                .GroupBy(pf => pf.Profile.Name)
                .Where(g => g.Count() == fqidList.Count)
                .ToList();

            return commonProfiles;
        }

        /// <summary>
        /// Status is set through InvokeIfRequired because this runs both before and after awaits in
        /// ReloadProfileListAsync.
        /// </summary>
        private void UpdateStatus(ParameterListStatus status)
        {
            this.controlSelection.InvokeIfRequired(
               () => this.controlSelection.Status = status);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls. Several values set here are replaced by the
        /// constructor afterwards, including the button texts, DeviceFilter and KindFilter.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SirenParameterControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.selectDevicesLabel = new System.Windows.Forms.Label();
            this.controlSelection = new ListParamSelectionControl();
            this.deviceSelection = new DeviceSelectionControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.methodSelection = new Telvonex.OptimizerCommon.UI.Controls.TwoStateButton();
            this.sirenDataGridUserControl = new CameraAssistantExtension.ActionManager.UI.Parameters.Siren.SirenDataGridUserControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Controls.Add(this.selectDevicesLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.controlSelection, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.deviceSelection, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.methodSelection, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // selectDevicesLabel
            // 
            resources.ApplyResources(this.selectDevicesLabel, "selectDevicesLabel");
            this.selectDevicesLabel.ForeColor = System.Drawing.Color.Black;
            this.selectDevicesLabel.Name = "selectDevicesLabel";
            // 
            // controlSelection
            // 
            this.controlSelection.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.controlSelection, "controlSelection");
            this.controlSelection.ListIcon = ((System.Drawing.Image)(resources.GetObject("controlSelection.ListIcon")));
            this.controlSelection.ListItemType = "profile";
            this.controlSelection.ListItemTypePlural = "profiles";
            this.controlSelection.Name = "controlSelection";
            this.controlSelection.SelectedParamValue = null;
            this.controlSelection.Status = ParameterListStatus.NotInitialized;
            // 
            // deviceSelection
            // 
            this.deviceSelection.AllowGroupSelection = true;
            resources.ApplyResources(this.deviceSelection, "deviceSelection");
            this.deviceSelection.DeviceFilter = null;
            this.deviceSelection.DeviceKindName = "strobe siren";
            this.deviceSelection.DeviceKindNamePlural = "strobe sirens";
            this.deviceSelection.KindFilter = ((System.Collections.Generic.List<System.Guid>)(resources.GetObject("deviceSelection.KindFilter")));
            this.deviceSelection.Name = "deviceSelection";
            this.deviceSelection.OnlyShowCamera1 = true;
            this.deviceSelection.SelectedDeviceFqids = ((System.Collections.Generic.List<VideoOS.Platform.FQID>)(resources.GetObject("deviceSelection.SelectedDeviceFqids")));
            this.deviceSelection.SelectedDevices = ((System.Collections.Generic.List<VideoOS.Platform.Item>)(resources.GetObject("deviceSelection.SelectedDevices")));
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.DarkRed;
            this.panel1.Controls.Add(this.sirenDataGridUserControl);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // sirenDataGridUserControl
            // 
            resources.ApplyResources(this.sirenDataGridUserControl, "sirenDataGridUserControl");
            this.sirenDataGridUserControl.Name = "sirenDataGridUserControl";
            // 
            // methodSelection
            // 
            this.methodSelection.BackColor = System.Drawing.Color.White;
            this.methodSelection.ColorHover = System.Drawing.Color.FromArgb(205, 205, 205);
            this.methodSelection.ColorLeft = System.Drawing.Color.FromArgb(0, 157, 220);
            this.methodSelection.ColorOff = System.Drawing.Color.FromArgb(230, 230, 230);
            this.methodSelection.ColorRight = System.Drawing.Color.FromArgb(0, 157, 220);
            this.methodSelection.IconLeft = global::CameraAssistantExtension.Properties.Resources.Play_24x24;
            this.methodSelection.IconRight = global::CameraAssistantExtension.Properties.Resources.Stop_24x24;
            this.methodSelection.LeftSelected = true;
            resources.ApplyResources(this.methodSelection, "methodSelection");
            this.methodSelection.Name = "methodSelection";
            this.methodSelection.SelectedTextColor = System.Drawing.Color.White;
            this.methodSelection.TextColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.methodSelection.TextLeft = "Start";
            this.methodSelection.TextRight = "Stop";
            // 
            // SirenParameterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SirenParameterControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
