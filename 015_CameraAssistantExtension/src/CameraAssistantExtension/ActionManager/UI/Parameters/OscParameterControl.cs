/*
 * Edits an OscParameter in two steps: the user picks cameras, then picks a feature offered by
 * every one of those cameras. DevicesSelected stores the cameras on the parameter, clears its
 * FeatureName and reloads the feature list. ListItemSelected stores the chosen feature name,
 * rebuilds GeneratedName and Description, and raises RequiresSaving. The parameter object is
 * changed in place. Reloads run as tracked async tasks, and status changes are sent to the list
 * control's thread through InvokeHelper.
 */
#region

using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Util;
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using CameraAssistantExtension.ActionManager.Services;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

#endregion

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public class OscParameterControl : UserControl, IParameterControl
    {
        #region Properties

        public IParameter Parameter
        {
            get => parameter;
            private set
            {
                // If the argument is not an OscParameter, the field is left null.
                parameter = value as OscParameter;

                // If there are cameras (e.g. when loading existing trigger from file), restore selections and description
                if (parameter?.Cameras?.Any() == true)
                {
                    deviceSelection.SelectedDeviceFqids = parameter.Cameras;

                    // The reload is not awaited; Track reports any failure.
                    ReloadFeatureListAsync().Track(Tracker.Instance, "Load feature list");
                }
            }
        }

        /// <summary>
        /// Only a feature name counts toward completeness; having cameras selected is not enough.
        /// </summary>
        public bool IsComplete => !string.IsNullOrEmpty(parameter?.FeatureName);

        [Localizable(false)]
        public Dictionary<string, string> TrackingProperties => new Dictionary<string, string> { { "FeatureName", parameter?.FeatureName ?? string.Empty } };

        [Localizable(false)]
        public Dictionary<string, double> TrackingMetrics => new Dictionary<string, double> { { "DeviceCount", parameter?.Cameras?.Count ?? 0 } };
        #endregion

        #region Public methods

        public OscParameterControl(IParameter parameter, string description = "")
        {
            InitializeComponent();
            Description = description;
            // This default name stays in place until a feature is chosen.
            GeneratedName = Resources.OscPresetNameDefault;

            controlSelection.ListIcon = Resources.CameraFeaturesDark_16x16;

            controlSelection.ListItemSelected += (o, e) =>
            {
                try
                {
                    ListItemSelected();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };

            deviceSelection.DevicesSelected += DevicesSelected;


            Dock = DockStyle.Fill;

            // Add mouse click events
            deviceSelection.Click += (o, e) => OnClick(e);
            controlSelection.Click += (o, e) => OnClick(e);

            // Pressing refresh queries the currently stored cameras again.
            controlSelection.RefreshList += (o, e) => ReloadFeatureListAsync().Track(Tracker.Instance, "Refresh feature list");

            // Assigned last so that a saved selection is restored only after the icon and handlers
            // are in place.
            Parameter = parameter;
        }


        #endregion

        #region Public events

        public event EventHandler RequiresSaving;
        public event EventHandler IsCompleteChanged;

        #endregion

        #region Properties

        public string GeneratedName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// The chosen feature's display name, or empty when nothing is selected.
        /// </summary>
        private string NiceName => (controlSelection.SelectedParamObject as Telvonex.Osc.Data.Feature)?.NiceName ?? string.Empty;

        #endregion

        #region Private methods

        private void DevicesSelected(object sender, EventArgs e)
        {
            parameter.Cameras = deviceSelection.SelectedDeviceFqids;

            // Clear the feature name in the case where selected feature list is empty, so it doesn't remain the same stale feature name from the last list.
            parameter.FeatureName = null;

            // Raised every time because clearing FeatureName has just made IsComplete false.
            IsCompleteChanged?.Invoke(this, EventArgs.Empty);

            // FeatureName was just cleared, so the reloaded list starts with no selection.
            ReloadFeatureListAsync().Track(Tracker.Instance, "Load feature list");
        }

        private void ListItemSelected()
        {
            string prevFeature = parameter.FeatureName;
            // This is null when nothing is selected; otherwise, for OscParameterListItem, it is
            // the feature's Name string.
            parameter.FeatureName = (string)controlSelection.SelectedParamValue;
            
            GenerateName();
            GenerateDescription();
            RequiresSaving?.Invoke(this, EventArgs.Empty);

            // The event fires only when the name goes from null to a value; switching from one
            // feature to another does not raise it.
            if (prevFeature == null && parameter.FeatureName != null)
            {
                IsCompleteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void GenerateName()
        {
            var devices = deviceSelection.SelectedDevices;
            // For example, a single camera named "Lobby" gives "Lobby", while three cameras give
            // the count template filled with 3.
            var cameraDescriptor = devices.Count == 1 ? devices.First().Name : string.Format(Resources.OscParamCameraCount, devices.Count);
            GeneratedName = string.Format(Resources.OscParamNameTemplate, NiceName, cameraDescriptor);
        }

        private void GenerateDescription()
        {
            var devices = deviceSelection.SelectedDevices;
            // NiceName falls back to an empty string and is never null, so only the device check
            // can select the empty description.
            if (devices != null && devices.Any() && NiceName != null)
            {
                var deviceNames = string.Join(", ", devices.Select(c => c.Name));
                Description = string.Format(Resources.OscParamDescription, NiceName, deviceNames);
            }
            else
            {
                Description = string.Empty;
            }
        }

        /// <summary>
        /// Query the selected cameras for available features and populate the control list.
        /// Currently only includes the intersection of available features between the cameras.
        /// </summary>
        private async Task ReloadFeatureListAsync()
        {
            try
            {
                if (parameter?.Cameras?.Any() == true)
                {
                    // Loading hides the item list until SetParamListItems resets the status.
                    UpdateStatus(ParameterListStatus.Loading);
                    try
                    {
                        // Get all installed features from the selected cameras
                        var installedFeatures = await GetInstalledFeaturesAsync(parameter.Cameras);

                        // Convert installed features to the action control item format
                        List<ParameterListItem> listItems = installedFeatures.Select(f => new OscParameterListItem(f)).Cast<ParameterListItem>().ToList();

                        // Populate control
                        controlSelection.SetParamListItems(listItems);

                        // Restore selected feature
                        if (!string.IsNullOrEmpty(parameter.FeatureName))
                        {
                            // If the saved feature is missing from the new list, nothing is
                            // selected but FeatureName keeps its value.
                            controlSelection.SelectedParamValue = parameter.FeatureName;
                        }
                    }
                    catch (DeviceDriverException)
                    {
                        UpdateStatus(ParameterListStatus.Error);
                    }
                    catch (ApiException)
                    {
                        UpdateStatus(ParameterListStatus.Error);
                    }
                    catch (RequestFeaturesException)
                    {
                        UpdateStatus(ParameterListStatus.Error);
                    }
                }
                else
                {
                    // SetParamListItems sets EmptyList for an empty list, and the next line
                    // replaces it with NotInitialized.
                    controlSelection.SetParamListItems(new List<ParameterListItem>());
                    UpdateStatus(ParameterListStatus.NotInitialized);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Gets features from all selected camera FQID's.
        /// Only features which are installed and exist on all selected cameras are returned.
        /// </summary>
        /// <param name="fqidList"></param>
        private async Task<List<Feature>> GetInstalledFeaturesAsync(List<FQID> fqidList)
        {
            if(fqidList == null)
            {
                // A null camera list yields no features.
                return new List<Feature>();
            }

            IOscActionService oscService = new OscActionService();

            var taskList = fqidList.Select(fqid => oscService.GetInstalledFeaturesAsync(fqid));
            // The per-camera queries run at the same time, and WhenAll fails if any of them fails.
            // For two cameras returning {X, Y} and {Y, Z}, grouping by Name gives X:1, Y:2, Z:1,
            // so only Y is kept, using the instance from the first camera. A name listed twice by
            // one camera also counts twice.
            var taskResults = await Task.WhenAll(taskList);

            // Take only the features which are present on all selected devices
            return taskResults.SelectMany(features => features)
                              .GroupBy(f => f.Name)
                              .Where(g => g.Count() == fqidList.Count)
                              .Select(g => g.First())
                              .ToList();
        }

        private void UpdateStatus(ParameterListStatus status)
        {
            // Sends the status change to the list control's UI thread when the caller is on
            // another thread.
            InvokeHelper.InvokeIfRequired(controlSelection, () =>
            {
                controlSelection.Status = status;
            });
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The parameter passed to the constructor; the handlers write Cameras and FeatureName
        /// directly on this object.
        /// </summary>
        private OscParameter parameter;
        private TableLayoutPanel tableLayoutPanel1;
        private DeviceSelectionControl deviceSelection;
        private ListParamSelectionControl controlSelection;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the camera picker above the feature list. The camera kinds come from the resource
        /// KindFilter, and OnlyShowCamera1 is turned on.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OscParameterControl));
            tableLayoutPanel1 = new TableLayoutPanel();
            deviceSelection = new DeviceSelectionControl();
            controlSelection = new ListParamSelectionControl();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.BackColor = Color.White;
            tableLayoutPanel1.Controls.Add(deviceSelection, 0, 0);
            tableLayoutPanel1.Controls.Add(controlSelection, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // deviceSelection
            // 
            deviceSelection.AllowGroupSelection = true;
            resources.ApplyResources(deviceSelection, "deviceSelection");
            deviceSelection.DeviceFilter = null;
            deviceSelection.DeviceKindName = "camera";
            deviceSelection.DeviceKindNamePlural = "cameras";
            deviceSelection.KindFilter = (List<Guid>)resources.GetObject("deviceSelection.KindFilter");
            deviceSelection.Name = "deviceSelection";
            deviceSelection.OnlyShowCamera1 = true;
            deviceSelection.SelectedDeviceFqids = (List<FQID>)resources.GetObject("deviceSelection.SelectedDeviceFqids");
            deviceSelection.SelectedDevices = (List<Item>)resources.GetObject("deviceSelection.SelectedDevices");
            // 
            // controlSelection
            // 
            resources.ApplyResources(controlSelection, "controlSelection");
            controlSelection.BackColor = Color.White;
            controlSelection.ListIcon = (Image)resources.GetObject("controlSelection.ListIcon");
            controlSelection.ListItemType = "control";
            controlSelection.ListItemTypePlural = "";
            controlSelection.Name = "controlSelection";
            controlSelection.SelectedParamValue = null;
            controlSelection.Status = ParameterListStatus.NotInitialized;
            // 
            // OscParameterControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel1);
            Name = "OscParameterControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
