/*
 * Runs a DeviceFinder over the whole site on a worker thread, then keeps only hardware that has a
 * child device of a wanted item type and attaches that device's FQID. Item types are tried in the
 * order the settings list them, and within one type the first child of that type in its folder
 * wins. Cancellation is checked before each hardware item, and progress is reported after each
 * one, whether or not it was kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util
{
    /// <summary>
    /// Lists the site's hardware that has devices of the wanted item types, one device per hardware
    /// as <see cref="DeviceFinder" /> gives it (UserData is the hardware configuration item), with
    /// CameraFqid set to the hardware's first such device. Progress goes from 0 to 1 over the
    /// hardware found.
    /// </summary>
    [Localizable(false)]
    public class DeviceFinder2
    {
        private readonly DeviceFinder2Settings settings;

        public DeviceFinder2(DeviceFinder2Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// The token also cancels the Task.Run before it starts; once running, it is only checked
        /// between hardware items, so the initial listing runs to its end.
        /// </summary>
        public Task<IList<Device>> FindAllAsync(CancellationToken ct, IProgress<double> progress = null)
        {
            return Task.Run<IList<Device>>(() =>
            {
                var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
                var client = new ConfigApiClient { ServerAddress = serverId.ServerHostname, Serverport = serverId.Serverport };
                client.Initialize();

                // Details are not loaded here, so firmware and serial number stay empty until they
                // are requested.
                var hardwareDevices = new DeviceFinder(settings.GetPasswords).FindAll("/", !settings.OnlyTelvonexDevices);
                var devices = new List<Device>();
                for (int i = 0; i < hardwareDevices.Count; i++)
                {
                    ct.ThrowIfCancellationRequested();
                    var device = WithDeviceFqid(hardwareDevices[i], client);
                    if (device != null)
                    {
                        devices.Add(device);
                    }
                    // With 4 hardware items, progress goes 0.25, 0.5, 0.75, 1; with none, nothing
                    // is reported.
                    progress?.Report((i + 1) / (double)hardwareDevices.Count);
                }
                return devices;
            }, ct);
        }

        private Device WithDeviceFqid(Device device, ConfigApiClient client)
        {
            var hardware = (VideoOS.ConfigurationAPI.ConfigurationItem)device.UserData;
            foreach (var itemType in settings.DeviceItemTypes)
            {
                // Child devices sit in a folder named after the item type plus "Folder", so
                // cameras are looked for under "<hardware path>/CameraFolder".
                var child = (client.GetChildItems(hardware.Path + "/" + itemType + "Folder") ?? new VideoOS.ConfigurationAPI.ConfigurationItem[0])
                    .FirstOrDefault(c => c.ItemType == itemType);
                // A child without an Id property counts as missing, and the next item type is
                // tried.
                var id = child?.Properties.FirstOrDefault(p => p.Key == "Id")?.Value;
                if (id == null)
                {
                    continue;
                }

                // Any item type other than Camera, Speaker or Microphone is looked up as metadata.
                var kind = itemType == "Camera" ? Kind.Camera : itemType == "Speaker" ? Kind.Speaker : itemType == "Microphone" ? Kind.Microphone : Kind.Metadata;
                // When the platform configuration does not know the id, the device is still
                // returned, with a null FQID.
                var fqid = Configuration.Instance.GetItem(new Guid(id), kind)?.FQID;
                return new Device(device.Name, device.Id, device.DeviceType, device.Host, device.RecordingServerHost, device.Model,
                    device.FirmwareVersion, device.SerialNumber, device.UserName, device.Password, device.HttpPort, device.HttpsPort,
                    device.ParentFolder, device.RelatedFolders, device.SecurityOptions, device.UserData, device.DetailsRequestCallback,
                    device.IsComplete, fqid);
            }
            // Hardware with none of the wanted device types gives null, and FindAllAsync leaves it
            // out.
            return null;
        }
    }
}
