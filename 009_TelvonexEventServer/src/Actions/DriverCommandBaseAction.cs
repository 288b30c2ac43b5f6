/*
 * Common base for actions carried out by sending commands to a device's driver. The constructor
 * accepts only camera, speaker or output FQIDs. Subclasses obtain a sender with GetDeviceDriver
 * and issue requests through SendGetAsync or SendPostAsync. They pass any caught exception to
 * IsExpectedDriverCommandException, which decides between logging with a false result and
 * rethrowing. A camera on a nonzero channel is addressed through the channel-0 camera under the
 * same parent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Base action for actions that consists of driver commands
	/// </summary>
	internal abstract class DriverCommandBaseAction : BaseAction
	{
		/// <summary>
		/// Created on the first nonzero-channel lookup and then reused by every instance of every
		/// subclass.
		/// </summary>
		private static ConfigApiClient client;

		public DriverCommandBaseAction(FQID deviceFqid)
		{
			if (deviceFqid == null)
				throw new ArgumentNullException(nameof(deviceFqid));

			ActionItemFqid = deviceFqid;

			if (ActionItemFqid.Kind != Kind.Camera && ActionItemFqid.Kind != Kind.Speaker && ActionItemFqid.Kind != Kind.Output)
				throw new Exception("FQID not a camera, speaker or output");
		}

		protected FQID ActionItemFqid { get; }

		protected string GetDeviceName()
		{
			if (ActionItemFqid.Kind == Kind.Camera)
				return new Camera(ActionItemFqid).Name;
			if (ActionItemFqid.Kind == Kind.Speaker)
				return new Speaker(ActionItemFqid).Name;
			if (ActionItemFqid.Kind == Kind.Output)
				return new Output(ActionItemFqid).Name;

			return "N/A";
		}

		protected bool IsExpectedDriverCommandException(Exception ex)
		{
			if (ex is TypeLoadException)
			{
				Log.Error("Driver Commands not supported");
				return true;
			}

			// A DriverCommandException with any other status reaches the later checks. If it is
			// not a DeviceDriverException, this method returns false and the caller rethrows it.
			if (ex is DriverCommandException dce && dce.ResponseStatus == ResponseStatus.MissingEndpoint)
			{
				Log.Error("Driver Commands not supported");
				return true;
			}

			if (ex is DeviceDriverException)
			{
				Log.Error("Could not start action on " + GetDeviceName() + ". " + ex.Message);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the kind of deviceFqid is read. The address always starts from ActionItemFqid.
		/// </summary>
		protected IDeviceDriver GetDeviceDriver(FQID deviceFqid)
		{
			var driverFqid = ActionItemFqid;
			if (deviceFqid.Kind == Kind.Camera)
			{
				var cam = new Camera(driverFqid);
				// For example, a camera on channel 2 is replaced by the sibling whose Channel
				// property is "0". That sibling's Id property is parsed as a Guid and resolved to
				// its camera item FQID. When the sibling or the item is missing, the method throws
				// a DeviceDriverException, which callers treat as expected.
				if (cam.Channel != 0)
				{
					if (client == null)
					{
						client = new ConfigApiClient
						{
							ServerAddress = EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
							Serverport = EnvironmentManager.Instance.MasterSite.ServerId.Serverport
						};
						client.Initialize();
					}
					var channelZeroCamera = client.GetChildItems(cam.ParentPath)
						.FirstOrDefault(c => c.Properties.FirstOrDefault(p => p.Key.Equals("Channel"))?.Value == "0");
					var cameraId = channelZeroCamera?.Properties?.FirstOrDefault(p => p.Key.Equals("Id"))?.Value;
					if (string.IsNullOrEmpty(cameraId))
						throw new DeviceDriverException("Could not find camera 1");

					var item = Configuration.Instance.GetItem(new Guid(cameraId), Kind.Camera);
					if (item == null)
						throw new DeviceDriverException("Could not get item for camera");

					driverFqid = item.FQID;
				}
			}

			return new DriverCommandSender(driverFqid);
		}

		protected async Task<string> SendGetAsync(IDeviceDriver deviceDriver, string path, string request)
		{
			return await deviceDriver.SendGetCommandAsync(path, request);
		}

		protected async Task<string> SendPostAsync(IDeviceDriver deviceDriver, string path, string postData)
		{
			return await deviceDriver.SendPostCommandAsync(path, postData);
		}
	}
}
