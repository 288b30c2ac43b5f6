// Stand-in for the VMS's Recording Server: its driver framework part. A hardware whose "Driver" property names a
// loaded DriverDefinition (its driver id or type name) gets a container from that driver, connected with the
// hardware's address, credentials and settings (the driver's defaults, the site's properties of those keys, then
// what the VMS saved in <site folder>/driversettings/<hardware id>.json). Driver commands to the hardware's devices
// and the audio sent to its speakers go to that container. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.DriverFramework;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.DriverFramework.Data.Settings;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.Messaging;

namespace Telvonex.Stubs.VmsHost
{
    public class RecorderDrivers
    {
        private readonly LoadedPlugins plugins;
        private readonly Dictionary<Guid, Container> containers = new Dictionary<Guid, Container>();

        public RecorderDrivers(LoadedPlugins plugins)
        {
            this.plugins = plugins;
        }

        /// <summary>Connects the driver of each hardware that has one and tells what it found.</summary>
        public void ConnectAll()
        {
            foreach (var hardware in SiteFile.Current.AllItems.Where(i => i.FQID.Kind == Kind.Hardware && i.Properties.ContainsKey("Driver")))
            {
                try
                {
                    var container = ContainerOf(hardware);
                    var product = container.ConfigurationManager.GetProductInformation();
                    Console.WriteLine("Driver of " + hardware.Name + ": " + product.ProductName + " " + product.ProductVersion + ", MAC " + product.MacAddress
                                      + ", serial number " + product.SerialNumber + ", " + (container.ConnectionManager.IsConnected ? "connected" : "not connected"));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Driver of " + hardware.Name + ": " + Program.Describe(ex));
                }
            }
        }

        /// <summary>The container of the hardware, made and connected by its driver on first use.</summary>
        public Container ContainerOf(Item hardware)
        {
            lock (containers)
            {
                if (containers.TryGetValue(hardware.FQID.ObjectId, out var existing))
                {
                    return existing;
                }
                var name = hardware.Properties["Driver"];
                var definition = plugins.DriverDefinitions.OfType<DriverDefinition>().FirstOrDefault(d =>
                    string.Equals(d.GetType().FullName, name, StringComparison.Ordinal)
                    || (Guid.TryParse(name, out var id) && d.DriverInfo?.DriverId == id));
                if (definition == null)
                {
                    throw new InvalidOperationException("No driver loaded for " + hardware.Name + " (" + name + ")");
                }
                var uri = new Uri(hardware.Properties["Address"]);
                var user = hardware.Properties.TryGetValue("UserName", out var userName) ? userName : string.Empty;
                var password = new SecureString();
                foreach (var c in hardware.Properties.TryGetValue("Password", out var text) ? text : string.Empty)
                {
                    password.AppendChar(c);
                }
                var settings = new List<HardwareSetting>();
                var container = definition.NewContainer(uri, user, password, settings)
                                ?? throw new InvalidOperationException("The driver made no container for " + hardware.Name);
                settings.AddRange(Settings(hardware, container.ConfigurationManager.GetHardwareSettings()));
                container.ConnectionManager.Connect(uri, user, password, settings);
                containers[hardware.FQID.ObjectId] = container;
                return container;
            }
        }

        /// <summary>Runs a driver command ("GET:path" or "POST:path") for a device of a driver's hardware.</summary>
        public DriverResponseData Route(Item device, DriverCommandData command)
        {
            var response = new DriverResponseData { SyncObject = command.SyncObject };
            try
            {
                var (container, deviceId) = Resolve(device);
                // The sender puts the bytes of its text into the parameter as Windows-1252 characters.
                var parameter = command.Parameter == null ? null : Encoding.UTF8.GetString(Encoding.GetEncoding(1252).GetBytes(command.Parameter));
                response.Response = container.CommandManager.Execute(command.Command, deviceId, parameter);
                response.Success = true;
            }
            catch (Exception ex)
            {
                response.ErrorText = ex.Message;
            }
            return response;
        }

        /// <summary>Opens a talk stream to a speaker of a driver's hardware.</summary>
        public SpeakerTalk OpenSpeaker(Item speaker)
        {
            var (container, deviceId) = Resolve(speaker);
            return new SpeakerTalk(container, container.SpeakerManager.CreateSpeakerStream(deviceId));
        }

        public void Close()
        {
            lock (containers)
            {
                foreach (var container in containers.Values)
                {
                    container.ConnectionManager.Close();
                }
                containers.Clear();
            }
        }

        /// <summary>The container and the driver's device id of a device: the driver's devices of the item's kind in order, by the item's "Channel".</summary>
        private (Container, string) Resolve(Item device)
        {
            var hardware = SiteFile.Current.HardwareOf(device);
            var container = ContainerOf(hardware);
            if (device.FQID.Kind == Kind.Hardware)
            {
                return (container, null);
            }
            var devices = container.ConfigurationManager.GetDevices()
                .Where(d => device.FQID.Kind == Kind.Speaker ? d is SpeakerDeviceDefinition : device.FQID.Kind == Kind.Metadata && d is MetadataDeviceDefinition)
                .ToList();
            var channel = device.Properties.TryGetValue("Channel", out var value) ? int.Parse(value) : 0;
            if (channel >= devices.Count)
            {
                throw new InvalidOperationException("The driver has no such device: " + device.Name);
            }
            return (container, devices[channel].DeviceId);
        }

        private static IEnumerable<HardwareSetting> Settings(Item hardware, IDictionary<string, string> defaults)
        {
            var values = new Dictionary<string, string>(defaults ?? new Dictionary<string, string>());
            foreach (var key in values.Keys.ToList())
            {
                if (hardware.Properties.TryGetValue(key, out var value))
                {
                    values[key] = value;
                }
            }
            var saved = Path.Combine(Path.GetDirectoryName(SiteFile.Current.FilePath), "driversettings", hardware.FQID.ObjectId.ToString().ToLowerInvariant() + ".json");
            if (File.Exists(saved))
            {
                foreach (var property in JObject.Parse(File.ReadAllText(saved)).Properties())
                {
                    values[property.Name] = (string)property.Value;
                }
            }
            return values.Select(v => new HardwareSetting(v.Key, v.Value));
        }

        /// <summary>One push-to-talk stream: audio frames go to the driver's speaker manager until it is disposed.</summary>
        public class SpeakerTalk : IDisposable
        {
            private readonly Container container;

            public SpeakerTalk(Container container, Guid stream)
            {
                this.container = container;
                Stream = stream;
            }

            public Guid Stream { get; }

            public SpeakerStreamStatus Send(AudioHeader header, byte[] frame) => container.SpeakerManager.SendFrame(Stream, header, frame);

            public void Dispose() => container.SpeakerManager.Destroy(Stream);
        }
    }
}
