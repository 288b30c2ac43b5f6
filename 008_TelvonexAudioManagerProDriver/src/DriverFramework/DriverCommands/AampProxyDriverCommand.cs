/*
 * Handles POST requests on the proxy endpoint and relays one of four read-only queries to the
 * audio manager server. The parameter is deserialized into a request that names the query; the
 * query result is serialized to a JSON string and then wrapped in AampProxyResponseData, which is
 * serialized again. A null request gives BadRequest, and any exception, such as an unknown
 * endpoint value, is mapped by ResponseFactory. For that unknown endpoint case, the
 * ArgumentException is not an API error, so it becomes InternalServerError.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands.Aamp;
using Telvonex.OptimizerCommon.Services.SpeakerManager.Pro.AampApiService;
using System;
using VideoOS.Platform.DriverFramework.Managers;
using Newtonsoft.Json;
using VideoOS.Platform.DriverFramework.Definitions;

namespace Telvonex.AudioManagerProDriver.DriverFramework.DriverCommands
{
	internal class AampProxyDriverCommand : BaseCommand
	{
		private readonly AampDriverContainer container;
		private const string Endpoint = "api/v1/proxy";

		public AampProxyDriverCommand(AampDriverContainer container) 
		{
			this.container = container;
			container.CommandManager.RegisterCommand($"POST:{Endpoint}", this);
		}

		public override string Execute(string deviceId, string parameter)
		{
			try
			{
				// A parameter of "null" deserializes to null and takes the BadRequest path;
				// malformed JSON throws instead and goes to the catch block.
				var requestData = JsonConvert.DeserializeObject<AampProxyRequestData>(parameter);
				if (requestData == null)
				{
					Log.Error($"DriverCommand '{Endpoint}' received bad request.");
					return JsonConvert.SerializeObject(new BaseResponseData(System.Net.HttpStatusCode.BadRequest));
				}

				// The inner result travels as a string field, so clients must parse the JSON
				// twice.
				var responseString = CreateResponseDataJsonString(requestData.Endpoint);
				return JsonConvert.SerializeObject(new AampProxyResponseData(responseString));
			}
			catch (Exception ex)
			{
				Log.Error($"Error when executing command '{Endpoint}'", ex);
				return JsonConvert.SerializeObject(ResponseFactory.CreateResponseFromException(ex));
			}
		}

		private string CreateResponseDataJsonString(AampApiProxyEndpoint proxyEndpoint)
		{
			// The client is fetched before the switch, so an unset connection address throws even
			// when the endpoint value is unsupported.
			var aampApiService = container.ConnectionManager.GetAampApiService();

			return proxyEndpoint switch
			{
				AampApiProxyEndpoint.ServerInfo => JsonConvert.SerializeObject(
					aampApiService.GetServerInfoAsync().GetAwaiter().GetResult()),

				AampApiProxyEndpoint.Targets => JsonConvert.SerializeObject(
					aampApiService.GetAllTargetsAsync().GetAwaiter().GetResult()),

				AampApiProxyEndpoint.AudioFiles => JsonConvert.SerializeObject(
					aampApiService.GetAllAudioFilesAsync().GetAwaiter().GetResult()),

				AampApiProxyEndpoint.VisualProfiles => JsonConvert.SerializeObject(
					aampApiService.GetAllVisualProfilesAsync().GetAwaiter().GetResult()),

				_ => throw new ArgumentException($"Unsupported proxy endpoint: {proxyEndpoint}")
			};
		}
	}
}
