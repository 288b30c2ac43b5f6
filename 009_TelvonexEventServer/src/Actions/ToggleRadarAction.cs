/*
 * Enables or disables a radar device by posting a setEnabled JSON request to the radar control
 * endpoint, using the base class's driver lookup and error classification.
 */
using System;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Turn radar on/off action
	/// </summary>
	internal class ToggleRadarAction : DriverCommandBaseAction
	{
		private const string RadarControlPath = "/telvonex-cgi/radar/control.cgi";
		/// <summary>
		/// Null is accepted by the constructor. ExecuteAsync then throws before the try block, so
		/// this error is never converted into a false result.
		/// </summary>
		private bool? isTurnOnAction;

		public ToggleRadarAction(bool? isTurnOnAction, FQID actionItem) : base(actionItem)
		{
			this.isTurnOnAction = isTurnOnAction;

			TrackerInstance.SetProperty("ToggleOn", isTurnOnAction.ToString());
		}

		public async override Task<bool> ExecuteAsync()
		{
			if (!isTurnOnAction.HasValue)
				throw new Exception("Toggle action not set");

			try
			{
				var deviceDriver = GetDeviceDriver(ActionItemFqid);

				var postData = GetRadarControlPostData(isTurnOnAction.Value);
				await SendPostAsync(deviceDriver, RadarControlPath, postData);

				return true;
			}

			catch (Exception ex)
			{
				if (!IsExpectedDriverCommandException(ex))
					throw;

				return false;
			}
		}

		private string GetRadarControlPostData(bool enable)
		{
			// With enable set to true the body ends in "params": {"enabled": true}. The context
			// text is sent literally, and the response is ignored.
			return "{" +
					"\"apiVersion\": \"1.3\"," +
					"\"method\": \"setEnabled\"," +
					"\"context\": \"<client context>\"," +
					"\"params\": {" +
						"\"enabled\": " + (enable ? "true" : "false") +
						"}" +
					"}";
		}
	}
}
