/*
 * Lists custom actions from the action library sorted for display, looks up action type
 * definitions and builds their parameter objects, forwards feature queries to a feature service,
 * and discovers devices. Device discovery runs the finder on a background thread, then asks the
 * master site's management server for each device's camera and attaches that camera's FQID. The
 * library and feature services are created per instance in field initializers and are the only
 * state the class holds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.DeviceBrowser;
using Telvonex.Osc.Data;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Actions.Library;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.Util;
using CameraAssistantExtension.ActionManager.Services.Private;
using CameraAssistantExtension.Speaker.Common;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.ActionManager.Services
{
    internal class CustomActionService : ICustomActionService
    {
        /// <summary>
        /// Created with each instance; the library feeds GetCustomActions and the feature service
        /// answers both feature queries.
        /// </summary>
        private IActionLibraryService libraryService = new ActionLibraryService();
        private IFeatureService featureService = new FeatureService();

        public List<CustomAction> GetCustomActions()
        {
            // False sorts before true, so actions that are not read-only come first, then they are
            // grouped by action type and ordered by name.
            return libraryService.GetActionLibrary().OrderBy(a => a.Readonly).ThenBy(a => a.ActionType).ThenBy(a => a.Name).ToList();
        }

        public ActionTypeDefinition GetActionTypeDefinition(ActionType type)
        {
            // Yields null when the repository holds no definition for the type.
            return ActionTypeDefinitionRepository.List.FirstOrDefault(d => d.Type == type);
        }

        public IParameter GetParameter(ActionType type)
        {
            var definition = GetActionTypeDefinition(type);
            if (definition.ParameterType != null)
            {
                // The type needs a public parameterless constructor, and it must implement
                // IParameter or the cast throws.
                return (IParameter)System.Activator.CreateInstance(definition.ParameterType);
            }
            return null;
        }

        public async Task<List<Feature>> GetInstalledFeaturesAsync(Device device)
        {
            return await featureService.GetInstalledFeaturesAsync(device);
        }

        public List<Feature> GetLibraryFeatures()
        {
            return featureService.GetLibraryFeatures();
        }

        public async Task<List<MediaClip>> GetAudioClipsAsync(List<Device> devices)
        {
            return await Task.Run(() =>
            {
                Thread.Sleep(5000);
                return new List<MediaClip>()
                {
                    new MediaClip() { Name = "Dog bark 1" },
                    new MediaClip() { Name = "Dog bark 2" },
                    new MediaClip() { Name = "Obi-wan: Hello" },
                };
            });
        }

        public async Task<List<Device>> FindAllDevicesAsync()
        {
            var deviceFinder = new DeviceFinder(false);
       
            // FindAll runs on the thread pool; the FQID lookup below runs after the await, not
            // inside Task.Run.
            var devices = await Task.Run(() =>
            {
                return deviceFinder.FindAll().ToList();
            });

            return GetDevicesWithFqid(devices);
        }

        private List<Device> GetDevicesWithFqid(List<Device> deviceList)
        {
            List<Device> newDevices = new List<Device>();

            // Points at the management server of the master site; this one client serves every
            // device in the loop.
            ConfigApiClient client = new ConfigApiClient()
            {
                ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
            };
            client.Initialize();

            foreach(var d in deviceList)
            {
                FQID fqid = new FQID();

                ConfigurationItem deviceItem = d.UserData as ConfigurationItem;
                var children = client.GetChildItems(deviceItem.Path);
                // The device's camera sits under its CameraFolder child; of those children, the
                // one whose Channel property equals "0" is used.
                var cameraFolder = children.FirstOrDefault(c => c.ItemType == "CameraFolder");
                var cameraFolderChildren = client.GetChildItems(cameraFolder?.Path);
                var cameraChild = cameraFolderChildren?.FirstOrDefault(c => c.Properties.FirstOrDefault(id => id.Key.Equals("Channel"))?.Value == "0");
                var cameraId = cameraChild?.Properties?.FirstOrDefault(id => id.Key.Equals("Id"))?.Value;

                // A null or empty Id makes this false, so the device keeps a new, empty FQID.
                if(cameraId?.Length > 0)
                {
                    var camera = Configuration.Instance.GetItem(new System.Guid(cameraId), Kind.Camera);
                    fqid = camera.FQID;
                }

                // Each device is rebuilt with the resolved FQID, so the returned list holds new
                // objects in the input order.
                newDevices.Add(new Device(d.Name, d.DeviceType, d.Host, d.Model, d.SerialNumber, d.UserName, d.Password, d.HttpPort, d.HttpsPort, d.SecurityOptions, fqid, null, false));
            }

            return newDevices;
        }

    }
}
