/*
 * Operator panel row where the user picks one camera, starts a test on it and sees the outcome.
 * The host supplies candidates through SetDeviceList. Clicking the link then shows either a menu
 * of those devices or, when there are none, a platform item picker, and both routes end in
 * SetSelectedDevice. Pressing the button only raises TestFeature, and the host reports back by
 * assigning TestResult. SetDeviceList and both property setters end in UpdateUi, which recomputes
 * the link, button and status icon from the state fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.UI.Util;
using CameraAssistantExtension.OperatorControls.Services;
using VideoOS.Platform;
using VideoOS.Platform.UI;
using CameraAssistantExtension.Properties;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    internal partial class OscTestControl : UserControl
    {
        /// <summary>
        /// Null until a result is assigned; while it is null the status icon is hidden.
        /// </summary>
        private InstallTestResult testResult;
        private FQID selectedDeviceFqid;
        /// <summary>
        /// Starts empty rather than null because UpdateUi and SelectCamera read Count and Any
        /// before SetDeviceList is called.
        /// </summary>
        private List<Device> deviceList = new List<Device>();
        /// <summary>
        /// Raised synchronously from the button click; any exception thrown by a handler is caught
        /// and tracked in DoTest.
        /// </summary>
        public event EventHandler TestFeature;

        public OscTestControl()
        {
            InitializeComponent();
            BackColor = DraraDex.Grey2;
            tableLayoutPanel2.BackColor = DraraDex.Grey2;

            // Styling follows Enabled, so the UpdateUi call below, which disables the button while
            // nothing is selected, also paints it grey.
            testControlButton.EnabledChanged += StyleButton;
            testControlButton.Click += DoTest;
            cameraLink.ForeColor = DraraDex.Blue4;
            cameraLink.LinkColor = DraraDex.Blue4;
            cameraLink.ActiveLinkColor = DraraDex.Blue4;
            cameraLink.Click += SelectCamera;
            testControlButton.FlatAppearance.MouseDownBackColor = DraraDex.Blue5;
            testControlButton.FlatAppearance.MouseOverBackColor = DraraDex.Blue5;

            // With no devices yet, this leaves the link enabled and the button disabled.
            UpdateUi();
            deviceMenu.Hide();
        }

        public InstallTestResult TestResult
        {
            get => testResult;
            set
            {
                // Assigning a result also changes the button label from Testing back to Test,
                // because UpdateUi resets it.
                testResult = value;
                UpdateUi();
            }
        }

        public FQID SelectedDeviceFqid
        {
            get => selectedDeviceFqid;
            set
            {
                selectedDeviceFqid = value;
                UpdateUi();
            }
        }

        /// <summary>
        /// A single device is selected at once and the link is then disabled. Several devices fill
        /// the menu. An empty list leaves any earlier menu items in place, but the link then opens
        /// the item picker instead.
        /// </summary>
        public void SetDeviceList(List<Device> deviceList)
        {
            this.deviceList = deviceList;
            if (deviceList.Count == 1)
            {
                SetSelectedDevice(deviceList.First().UserData, deviceList.First().Name);
            }
            else if (deviceList.Any())
            {
                deviceMenu.Items.Clear();
                deviceList.ForEach(d =>
                {
                    var item = new ToolStripMenuItem(d.Name);
                    // Each handler captures its own d, so clicking an item selects that item's
                    // device.
                    item.Click += (object o, EventArgs e) => SetSelectedDevice(d.UserData, d.Name);
                    deviceMenu.Items.Add(item);
                });
            }
            UpdateUi();
        }

        private void DoTest(object sender, EventArgs e)
        {
            try
            {
                // The label stays on Testing until something calls UpdateUi, such as the
                // TestResult setter.
                testControlButton.Text = Resources.Testing;
                TestFeature?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }
        private void SelectCamera(object sender, EventArgs args)
        {
            try
            {
                // When the host has supplied devices, they take precedence over the item picker.
                if (deviceList.Any())
                {
                    deviceMenu.Show(Cursor.Position);
                }
                else
                {
                    LaunchItemPicker();
                }
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        /// <summary>
        /// The visibility and kind filters are set before Init, so only cameras are offered; a cancelled
        /// dialog leaves SelectedItem null, which SetSelectedDevice ignores.
        /// </summary>
        private void LaunchItemPicker()
        {
            var form = new ItemPickerForm();
            form.IsItemVisibleEvent += OnlyShowCamera1;
            form.KindFilter = Kind.Camera;
            form.Init();
            form.ShowDialog();
            SetSelectedDevice(form.SelectedItem?.FQID, form.SelectedItem?.Name);
        }

        private void SetSelectedDevice(object fqid, string name)
        {
            try
            {
                // A cancelled picker or a missing name keeps the previous selection and link text.
                if (fqid == null || name == null)
                {
                    return;
                }
                // If fqid is not an FQID, the selection becomes null and the button is disabled,
                // yet the link still shows the name.
                SelectedDeviceFqid = fqid as FQID;
                cameraLink.Text = name;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void OnlyShowCamera1(ItemPickerForm.IsItemVisibleEventArgs e)
        {
            try
            {
                // The search is not anchored: "Camera 1" stays visible, while names containing
                // "Camera 3" or "Camera 12" match and are hidden; names without the pattern are
                // shown.
                var match = new Regex(@"Camera ([2-9]|\d\d+)").Match(e.Item.Name);
                e.Visible = !match.Success;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void StyleButton(object sender, EventArgs args)
        {
            try
            {
                testControlButton.BackColor = testControlButton.Enabled ? DraraDex.Blue4 : DraraDex.Grey3;
                testControlButton.ForeColor = testControlButton.Enabled ? Color.White : DraraDex.Grey7;
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception, null, null, null);
            }
        }

        private void UpdateUi()
        {
            // The link is disabled only when exactly one device was supplied, since that device is
            // already selected.
            cameraLink.Enabled = deviceList.Count != 1;

            var deviceSelected = SelectedDeviceFqid != null;
            testControlButton.Enabled = deviceSelected;
            // Resets the Testing label set by DoTest.
            testControlButton.Text = Resources.Test;

            statusIcon.Visible = TestResult != null;
            // Clears the previous failure message, so a later success or null result shows no
            // stale tooltip.
            toolTip.RemoveAll();
            // A null result matches neither branch, so the icon keeps its last image but is
            // hidden.
            if (TestResult?.Success ?? false)
            {
                statusIcon.Image = ImageManipulator.Colorize(Resources.Check_16x16, DraraDex.Green);
            }
            else if (TestResult?.Success == false)
            {
                statusIcon.Image = ImageManipulator.Colorize(Resources.Warning_16x16, DraraDex.Red);
                // A failure without a message shows the red icon with no tooltip.
                if (!string.IsNullOrEmpty(TestResult?.Message))
                {
                    toolTip.SetToolTip(statusIcon, TestResult.Message);
                }
            }
        }
    }
}
