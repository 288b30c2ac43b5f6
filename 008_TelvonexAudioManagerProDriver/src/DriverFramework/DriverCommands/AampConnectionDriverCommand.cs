/*
 * Handles GET requests on the connection endpoint by asking the server for its info through the
 * shared API client. If that call completes, Execute returns an empty ConnectionResponseData as
 * JSON. Any exception, including a missing connection address, is logged and turned into a status
 * response by ResponseFactory.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Newtonsoft.Json;
using System;
using VideoOS.Platform.DriverFramework.Definitions;
using VideoOS.Platform.DriverFramework.Managers;

namespace Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands
{
	internal class AampConnectionDriverCommand : BaseCommand
	{
		private readonly AampDriverContainer container;
		private const string Endpoint = "api/v1/connection";

		public AampConnectionDriverCommand(AampDriverContainer container)
		{
			this.container = container;
			// Registering in the constructor is what makes the command reachable; the container
			// doesn't otherwise keep the instance.
			container.CommandManager.RegisterCommand($"GET:{Endpoint}", this);
		}

		public override string Execute(string deviceId, string parameter)
		{
			try
			{
				var aampApiService = container.ConnectionManager.GetAampApiService();
				var serverInfoResult = aampApiService.GetServerInfoAsync().ConfigureAwait(false).GetAwaiter().GetResult();
				return JsonConvert.SerializeObject(new ConnectionResponseData());
			}
			catch (Exception ex)
			{
				Log.Error($"Error when executing command '{Endpoint}'", ex);
				return JsonConvert.SerializeObject(ResponseFactory.CreateResponseFromException(ex));
			}
		}
	}
}
