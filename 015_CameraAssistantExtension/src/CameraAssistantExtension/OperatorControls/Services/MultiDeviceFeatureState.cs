/*
 * Tracks one feature's status across several devices and summarises it for the operator controls.
 * The constructor picks the wrapper: a FeatureGroup becomes a pre-installed wrapper and a single
 * Feature a post-installed one. Per-device entries are added or updated through SetStatus, keyed
 * by OscDevice equality. The aggregate Capability, Status and toggle checks are computed from that
 * list on each read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CameraAssistantExtension.OperatorControls.Services.Private;
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal class MultiDeviceFeatureState
    {
        private readonly List<OscDeviceFeatureState> deviceStates = new List<OscDeviceFeatureState>();

        public MultiDeviceFeatureState(FeatureGroup featureGroup)
        {
            Feature = new PreinstalledFeatureWrapper(featureGroup);
        }

        public MultiDeviceFeatureState(Feature feature)
        {
            Feature = new PostinstalledFeatureWrapper(feature);
        }

        public FeatureWrapper Feature { get; }

        public int DeviceCount => deviceStates.Count;

        public bool IsOrphan => Feature is PostinstalledFeatureWrapper && !InLibrary;

        public Image Icon => Feature.Icon;

        public OscCapability Capability
        {
            get
            {
                // Any device whose capability is exactly NoAccess wins. Otherwise the first of
                // Admin, User and Edit that some device holds is returned; with no match or no
                // devices, the result is the enum's default value.
                return deviceStates.Any(s => s.Device.Capabilities == OscCapability.NoAccess)
                    ? OscCapability.NoAccess
                    // Prioritize capabilities
                    : new List<OscCapability> { OscCapability.Admin, OscCapability.User, OscCapability.Edit }
                        .FirstOrDefault(capability => deviceStates.Any(s => s.Device.Capabilities.HasFlag(capability)));
            }
        }

        public OscFeatureStatus Status
        {
            get
            {
                // An empty list counts as all enabled. Example: with three devices, one enabled
                // gives Undetermined and none enabled gives Disabled.
                if (deviceStates.All(status => status.Status == OscFeatureStatus.Enabled))
                    return OscFeatureStatus.Enabled;

                return deviceStates.Any(status => status.Status == OscFeatureStatus.Enabled)
                    ? OscFeatureStatus.Undetermined
                    : OscFeatureStatus.Disabled;
            }
        }

        public bool InLibrary
        {
            get => Feature.InLibrary;
            set => Feature.InLibrary = value;
        }

        public bool CanToggle(OscDevice device)
        {
            // Post-installed features can always be toggled; pre-installed ones need the Edit flag
            // on the device.
            return Feature is PostinstalledFeatureWrapper || device.Capabilities.HasFlag(OscCapability.Edit);
        }

        public bool CanToggle()
        {
            // With no devices recorded, All is true, so this returns true.
            return Feature is PostinstalledFeatureWrapper ||
                   deviceStates.All(d => d.Device.Capabilities.HasFlag(OscCapability.Edit));
        }

        public void SetStatus(OscDevice device, OscFeatureStatus status)
        {
            // Lookup uses OscDevice.Equals, so a device with the same FQID updates its existing
            // entry instead of adding a second one.
            var deviceState = deviceStates.FirstOrDefault(d => Equals(d.Device, device));
            if (deviceState == null)
            {
                deviceStates.Add(new OscDeviceFeatureState(device, status));
            }
            else
            {
                deviceState.Status = status;
            }
        }

        public void SetStatus(IList<OscDevice> deviceList, OscFeatureStatus status)
        {
            foreach (var device in deviceList)
            {
                SetStatus(device, status);
            }
        }

        public void SaveFeatureStatusAsDeviceState(OscDevice device)
        {
            // For a post-installed feature this always records Enabled; for a pre-installed one it
            // copies the group's status.
            SetStatus(device, Feature.Status);
        }

        public List<OscDevice> GetDevicesWithStatus(OscFeatureStatus status)
        {
            return deviceStates
                .Where(s => s.Status == status)
                .Select(s => s.Device)
                .ToList();
        }

        public void RemoveDevicesWithoutCapabilities()
        {
            // Removing these entries changes DeviceCount and the aggregate Capability and Status.
            deviceStates.RemoveAll(ds => ds.Device.Capabilities == OscCapability.NoAccess);
        }

        public List<OscDevice> GetDevicesWithoutCapabilities()
        {
            return deviceStates
                .Where(s => s.Device.Capabilities == OscCapability.NoAccess)
                .Select(s => s.Device)
                .ToList();
        }
    }
}
