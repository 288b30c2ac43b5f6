/*
 * Shows a DNS error message above a list of device names, with a close link. ShowWarning stores a
 * copy of the devices and calls Show(true). Show(bool) can also be called alone to show the stored
 * list again with or without the link. Clicking the link hides the panel.
 */
using Telvonex.ApplicationTracking;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CameraAssistantExtension.SystemOverview.SiteController.UI
{
    internal class DeviceWarningPanel : UserControl
    {
        /// <summary>
        /// A copy made by ShowWarning, so later changes to the caller's list do not change what is
        /// shown.
        /// </summary>
        private List<Device> badDevices;
        private TableLayoutPanel tableLayoutPanel1;
        private Label errorMessage;
        private Label deviceListText;
        private LinkLabel continueLink;
        private System.ComponentModel.IContainer components = null;

        public DeviceWarningPanel()
        {
            InitializeComponent();

            // Handles Click rather than LinkClicked, so a click anywhere on the label hides the
            // panel.
            continueLink.Click += (o, e) => 
            {
                try
                {
                    this.Hide();
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            };

            errorMessage.ForeColor = DraraDex.Grey7;
            deviceListText.ForeColor = DraraDex.Grey7;
            continueLink.ActiveLinkColor = DraraDex.Blue5;
            continueLink.LinkColor = DraraDex.Blue4;
            continueLink.VisitedLinkColor = DraraDex.Blue4;
        }

        public void ShowWarning(IList<Device> devices)
        {
            badDevices = devices.ToList();
            Show(true);
        }

        public void Show(bool showLink)
        {
            // With an empty list, the message and list text keep their earlier values.
            if (badDevices.Any())
            {
                var badDevicesList = badDevices.Select(d => "- " + d.Name);
                errorMessage.Text = Properties.Resources.DnsError;
                // The list is shown when there is more than one device or when the link is shown.
                // With one device and showLink false, only the error message appears. Through
                // ShowWarning, showLink is true, so the list always shows.
                deviceListText.Text = badDevices.Count > 1 | showLink ? string.Join(Environment.NewLine, badDevicesList) : string.Empty;
            }

            continueLink.Text = Properties.Resources.Close;
            continueLink.Visible = showLink;
            base.Show();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceWarningPanel));
            tableLayoutPanel1 = new TableLayoutPanel();
            errorMessage = new Label();
            deviceListText = new Label();
            continueLink = new LinkLabel();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(errorMessage, 0, 0);
            tableLayoutPanel1.Controls.Add(deviceListText, 0, 1);
            tableLayoutPanel1.Controls.Add(continueLink, 0, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // errorMessage
            // 
            resources.ApplyResources(errorMessage, "errorMessage");
            errorMessage.Name = "errorMessage";
            // 
            // deviceListText
            // 
            resources.ApplyResources(deviceListText, "deviceListText");
            deviceListText.Name = "deviceListText";
            // 
            // continueLink
            // 
            resources.ApplyResources(continueLink, "continueLink");
            continueLink.Name = "continueLink";
            continueLink.TabStop = true;
            // 
            // DeviceWarningPanel
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(tableLayoutPanel1);
            Name = "DeviceWarningPanel";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
