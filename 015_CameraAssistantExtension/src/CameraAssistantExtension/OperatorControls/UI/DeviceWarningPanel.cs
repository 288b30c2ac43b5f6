/*
 * A warning panel that lists devices lacking the capabilities that features need and offers a link
 * to continue without them. ShowWarning stores the feature states, gathers the distinct bad
 * devices and calls Show, which fills the texts and makes the control visible. A click on the link
 * raises ContinueWithoutBadDevices with those same stored lists. Show and the link read fields set
 * by ShowWarning, so ShowWarning must run first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.OperatorControls.Services;

namespace CameraAssistantExtension.OperatorControls.UI
{
    internal partial class DeviceWarningPanel : UserControl
    {
        public DeviceWarningPanel()
        {
            InitializeComponent();
            continueLink.Click += (o, e) =>
            {
                try
                {
                    // Subscriber exceptions are tracked here instead of reaching the link's click
                    // handling.
                    ContinueWithoutBadDevices?.Invoke(this, new FeatureStateEventArgs(featureStates, badDevices));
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

        private List<Device> badDevices;
        private List<MultiDeviceFeatureState> featureStates;
        public event EventHandler<FeatureStateEventArgs> ContinueWithoutBadDevices;

        public void ShowWarning(List<MultiDeviceFeatureState> featureStates)
        {
            this.featureStates = featureStates;
            // hide the link when all cameras are bad
            bool skipLink = featureStates.All(f => f.GetDevicesWithoutCapabilities().Count == f.DeviceCount);
            // Grouping by UserData keeps the first device per key. For example, one camera
            // reported by two features is listed once.
            this.badDevices = featureStates.SelectMany(f => f.GetDevicesWithoutCapabilities())
                //Fix duplicated devices showing up via different action classes
                .GroupBy(d => d.Device.UserData)
                .Select(d => d.First().Device)
                .ToList();
            Show(!skipLink);
        }

        public void Show(bool showLink)
        {
            var deviceNamesList = badDevices.Select(d => "- " + d.Name);
            // Exactly one device picks the singular text; zero or more than one picks the plural.
            this.errorMessage.Text = badDevices.Count == 1 ? Properties.Resources.OpCtrlsDeviceError : Properties.Resources.OpCtrlsDeviceErrorMultiple;
            // Names are listed when there is more than one device or the link is shown. With one
            // bad device and the link hidden, the list is empty and only the singular message
            // appears.
            this.deviceListText.Text = (badDevices.Count > 1 | showLink) ? string.Join(Environment.NewLine, deviceNamesList) : string.Empty;
            this.continueLink.Text = badDevices.Count == 1 ? Properties.Resources.OpCtrlsDeviceErrorLink : Properties.Resources.OpCtrlsDeviceErrorLinkMultiple;
            this.continueLink.Visible = showLink;

            // Calls Control.Show to make the panel visible; this Show(bool) overload only adds the
            // text setup.
            base.Show();
        }
    }

    /// <summary>
    /// Carries the lists passed to the constructor as they are, without copying them.
    /// </summary>
    internal class FeatureStateEventArgs : EventArgs
    {
        public FeatureStateEventArgs(List<MultiDeviceFeatureState> featureStates, List<Device> badDevices)
        {
            this.BadDevices = badDevices;
            this.FeatureStates = featureStates;
        }

        public List<Device> BadDevices { get; }
        public List<MultiDeviceFeatureState> FeatureStates { get; }
    }
}
