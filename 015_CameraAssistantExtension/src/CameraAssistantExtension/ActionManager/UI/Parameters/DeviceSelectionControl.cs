/*
 * Lets the user pick devices in a modal DevicePickerForm and shows a summary link: a placeholder,
 * the name of a single device, or a count. The selection is kept in two lists, FQIDs and resolved
 * Items. Setting the FQIDs resolves them through Configuration.Instance.GetItem and drops any that
 * do not resolve, so the two counts can differ. That difference drives an error message whose
 * "remove" link trims the FQIDs down to the resolved items. DevicesSelected is raised only after a
 * dialog OK or a removal, never when a property is set in code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.Properties;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.UI.Parameters
{
    public class DeviceSelectionControl : UserControl
    {
        private string deviceKindName;
        /// <summary>
        /// Defaults to showing cameras only in the picker.
        /// </summary>
        public List<Guid> KindFilter { get; set; } = new List<Guid> { Kind.Camera };
        public bool OnlyShowCamera1 { get; set; } = true;
        public bool AllowGroupSelection { get; set; } = true;
        private DevicePickerForm devicePicker;

        /// <summary>
        /// Matches selectedDevices except after SelectedDeviceFqids is set, when it may also hold
        /// FQIDs that have no matching Item.
        /// </summary>
        private List<FQID> selectedDeviceFqids = new List<FQID>();
        private List<Item> selectedDevices = new List<Item>();

        public DeviceSelectionControl()
        {
            InitializeComponent();

            selectDevicesLabel.ForeColor = DraraDex.Grey9;
            selectDevicesLink.LinkColor = DraraDex.Blue4;
            selectDevicesLink.ActiveLinkColor = DraraDex.Blue5;

            errorMessage.ForeColor = DraraDex.Grey9;
            errorMessage.LinkColor = DraraDex.Blue4;
            errorMessage.ActiveLinkColor = DraraDex.Blue5;
            errorMessage.Click += RemoveMissingDevices;

            selectDevicesLink.Click += (o, e) => LaunchDevicePicker();
            // The table layout covers the whole control, so its clicks are raised again as this
            // control's own Click.
            tableLayoutPanel.Click += (o, e) => OnClick(e);
        }

        public event EventHandler DevicesSelected;

        [Category("Data")]
        public string DeviceKindName
        {
            get => deviceKindName;
            set
            {
                deviceKindName = value;
                // Resets the link to the placeholder. Set DeviceKindName before assigning a
                // selection, or the selection summary is replaced until the selection changes
                // again.
                selectDevicesLabel.Text = string.Format(Properties.Resources.DeviceSelection, deviceKindName);
                selectDevicesLink.Text = DefaultLinkText;
            }
        }

        [Category("Data")]
        public string DeviceKindNamePlural { get; set; }

        public List<FQID> SelectedDeviceFqids
        {
            get => selectedDeviceFqids;
            set
            {
                selectedDeviceFqids = value;
                // Unresolved FQIDs are dropped here but kept in selectedDeviceFqids, which is how
                // missing devices are found.
                selectedDevices = GetItemsFromFqids(selectedDeviceFqids);
                CheckForMissingDevices();
                UpdateUiWithDeviceSelection();
            }
        }

        public List<Item> SelectedDevices
        {
            get => selectedDevices;
            set
            {
                selectedDevices = value;
                // Rebuilds the FQIDs only from resolved items and does not call
                // CheckForMissingDevices, so callers that need the error message updated call it
                // themselves.
                selectedDeviceFqids = selectedDevices.Select(item => item.FQID).ToList();
                UpdateUiWithDeviceSelection();
            }
        }

        public string DeviceFilter { get; set; }

        /// <summary>
        /// Capitalizes the kind name inside angle brackets, for example "camera" becomes
        /// "&lt;Camera&gt;". A null name gives "&lt;&gt;".
        /// </summary>
        private string DefaultLinkText => $"<{deviceKindName?.Substring(0, 1)?.ToUpper() ?? string.Empty}{deviceKindName?.Substring(1) ?? string.Empty}>";

        private List<Item> GetItemsFromFqids(List<FQID> fqids)
        {
            return fqids.Select(fqid => Configuration.Instance.GetItem(fqid)).Where(item => item != null).ToList();
        }

        private void CheckForMissingDevices()
        {
            // Example: 3 stored FQIDs of which 1 resolves gives 2 missing, which uses the "some
            // missing" text with the plural name.
            var missingDevices = SelectedDeviceFqids.Count - SelectedDevices.Count;

            // With an empty selection, 0 equals 0 and this branch sets the all-missing text, but
            // the message stays hidden because missingDevices is not above zero.
            if (missingDevices == SelectedDeviceFqids.Count)
            {
                errorMessage.Text = string.Format(Resources.DeviceSelectionAllMissing, DeviceKindNamePlural);
                // No link area is set, because removing the missing devices would leave nothing
                // selected.
                errorMessage.LinkArea = new LinkArea(0, 0);
            }
            else if (missingDevices > 0)
            {
                var removeText = Resources.DeviceSelectionRemove;
                errorMessage.Text =
                    string.Format(Resources.DeviceSelectionSomeMissing, missingDevices,
                        missingDevices == 1 ? DeviceKindName : DeviceKindNamePlural) + " " + removeText;
                // The link covers only the "remove" text at the end. For example, a 40-character
                // text with a 6-character removeText gives LinkArea(34, 6).
                errorMessage.LinkArea = new LinkArea(errorMessage.Text.Length - removeText.Length, removeText.Length);
            }

            errorMessage.Visible = missingDevices > 0;
        }

        private void RemoveMissingDevices(object sender, EventArgs e)
        {
            try
            {
                // Assigning the resolved items back through the setter rebuilds the FQIDs from
                // them, which discards the unresolved ones.
                SelectedDevices = selectedDevices;
                CheckForMissingDevices();
                // Raised so the owner can store the trimmed selection.
                DevicesSelected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void UpdateUiWithDeviceSelection()
        {
            var selectedDevicesCount = SelectedDevices.Count;
            // A count of 0 shows the placeholder, 1 shows that device's name, and any higher count
            // shows the formatted count with the plural kind name.
            selectDevicesLink.Text = selectedDevicesCount switch
            {
                0 => DefaultLinkText,
                1 => SelectedDevices.First().Name,
                _ => string.Format(Resources.DeviceSelectionLink, selectedDevicesCount, DeviceKindNamePlural)
            };
        }

        private void LaunchDevicePicker()
        {
            try
            {
                // A new picker is created on each launch, preloaded with the current resolved
                // selection and centered on the parent.
                devicePicker = new DevicePickerForm(string.Format(Resources.DeviceSelectionTitle, DeviceKindName),
                    KindFilter, OnlyShowCamera1, AllowGroupSelection, DeviceFilter, true)
                {
                    SelectedItems = SelectedDevices,
                    StartPosition = FormStartPosition.CenterParent
                };
                var dr = devicePicker.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    // The selection changes only on OK. Cancel or close leaves both lists and the
                    // event untouched.
                    SelectedDevices = devicePicker.SelectedItems;
                    CheckForMissingDevices();
                    DevicesSelected?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        #region Auto-Gen Code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                // Disposes the picker from the most recent launch.
                devicePicker?.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label selectDevicesLabel;
        private System.Windows.Forms.LinkLabel selectDevicesLink;
        private System.Windows.Forms.LinkLabel errorMessage;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelectionControl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.selectDevicesLabel = new System.Windows.Forms.Label();
            this.selectDevicesLink = new System.Windows.Forms.LinkLabel();
            this.errorMessage = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.selectDevicesLabel, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.selectDevicesLink, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.errorMessage, 0, 2);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // selectDevicesLabel
            // 
            resources.ApplyResources(this.selectDevicesLabel, "selectDevicesLabel");
            this.selectDevicesLabel.ForeColor = System.Drawing.Color.Black;
            this.selectDevicesLabel.Name = "selectDevicesLabel";
            // 
            // selectDevicesLink
            // 
            resources.ApplyResources(this.selectDevicesLink, "selectDevicesLink");
            this.selectDevicesLink.Name = "selectDevicesLink";
            this.selectDevicesLink.TabStop = true;
            // 
            // errorMessage
            // 
            resources.ApplyResources(this.errorMessage, "errorMessage");
            this.errorMessage.Name = "errorMessage";
            this.errorMessage.TabStop = true;
            this.errorMessage.UseCompatibleTextRendering = true;
            // 
            // DeviceSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "DeviceSelectionControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
