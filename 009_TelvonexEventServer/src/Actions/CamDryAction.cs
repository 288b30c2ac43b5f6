/*
 * Runs a drying action on a camera through driver commands. ExecuteAsync first reads the device's
 * Properties parameter group. If the firmware version, the HTTP API version and the ClearView flag
 * all qualify, it posts a start request to the ClearView endpoint. Otherwise it picks a PTZ
 * auxiliary command by matching the device name and sends it as a GET. It returns false when no
 * model matches, and also when the base class classifies a driver failure as expected.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Actions;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;

namespace Telvonex.EventServer.Actions
{
	/// <summary>
	/// Triggers cam dry action on a camera or covercam
	/// </summary>
	internal class CamDryAction : DriverCommandBaseAction
	{
		private readonly string ptzPath = "/telvonex-cgi/com/ptz.cgi";
		private readonly string clearViewPath = "/telvonex-cgi/clearviewcontrol.cgi";
		private readonly string paramCgi = "/telvonex-cgi/param.cgi";

		public CamDryAction(FQID camera) : base(camera)
		{
		
		}

		public async override Task<bool> ExecuteAsync()
		{
			try
			{
				var deviceDriver = GetDeviceDriver(ActionItemFqid);

				if (await SupportsClearViewAsync(deviceDriver))
				{
					await StartClearViewAsync(deviceDriver);
					return true;
				}

				// Otherwise, use CamDry command
				string command = FindCamDryCommandFromModelName(GetDeviceName());

				//if there was no match for the model, no command is sent
				if (string.IsNullOrEmpty(command))
				{
					Log.Error($"CamDry command not found on {GetDeviceName()}.");
					return false;
				}

				await SendGetAsync(deviceDriver, ptzPath, command);
				return true;
			}
			catch (Exception ex)
			{
				if (!IsExpectedDriverCommandException(ex))
					throw;

				return false;
			}
		}

		/// <summary>
		/// Substring checks run in order, so a name containing both Q86 and Q61 gets the wiper
		/// command. A null name, an empty name or an unmatched name yields an empty string, which
		/// the caller logs before returning false.
		/// </summary>
		private string FindCamDryCommandFromModelName(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				if (name.Contains("Q86") || name.Contains("Q87"))
				{
					return "auxiliary=tt:Wiper%7CTimed";
				}
				else if (name.Contains("Q61"))
				{
					return "auxiliary=speeddry";
				}
			}

			return string.Empty;
		}

		private async Task<bool> SupportsClearViewAsync(IDeviceDriver deviceDriver)
		{
			var result = await SendGetAsync(deviceDriver, paramCgi, "action=list&group=Properties");

			if (string.IsNullOrEmpty(result))
				return false;

			// Check supported firmware version
			var match = Regex.Match(result, @"Firmware\.Version=(?<version>\d*(\.\d*)*)");
			if (!match.Success)
			{
				return false;
			}

			// Versions compare by numeric parts, not as text. For example, a captured "7.9.2" is
			// below 7.10 because minor 9 < 10, while "10.1" passes. Both property strings must
			// also appear in the response.
			return new Version(match.Groups["version"].Value) >= new Version(7, 10) &&
				result.Contains("Properties.API.HTTP.Version=3") &&
				result.Contains("Properties.ClearView.ClearView=yes");
		}

		private async Task StartClearViewAsync(IDeviceDriver deviceDriver)
		{
			string postData = @"{
		    ""apiVersion"": ""1.0"",
		    ""method"": ""start"",
		    ""params"": {
				""id"": 0
				}}";

			await SendPostAsync(deviceDriver, clearViewPath, postData);
		}
	}
}
