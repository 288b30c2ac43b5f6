/*
 * Starts autofocus on a camera through HTTP requests sent by its device driver. ExecuteAsync
 * probes the camera twice, once for PTZ autofocus and once for fixed optics focus, and only sends
 * a command when either probe succeeds. The fixed probe tries the JSON optics API first and then
 * the parameter list. It records which API answered in a field, and the path and command builders
 * read that field later. So the probes must run before GetPathAndQuery.
 */
namespace Telvonex.EventServer.Actions
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Telvonex.OptimizerCommon.DriverCommands;
    using Telvonex.OptimizerCommon.Network;
    using Telvonex.LoggerRegistryConfig;
    using Newtonsoft.Json.Linq;
    using VideoOS.Platform;
    using VideoOS.Platform.ConfigurationItems;

    using Log = Telvonex.LoggerRegistryConfig.Log;

    internal class AutoFocusAction : DriverCommandBaseAction
    {
        private readonly FQID cameraFqid;
        /// <summary>
        /// Written by IsFixedCameraAsync and read by GetFixedCameraPath and GetFixedCameraCommand;
        /// only meaningful after the probe has run.
        /// </summary>
        private bool useNewOpticsControlApi;

        public AutoFocusAction(FQID camera) : base(camera)
        {
            this.cameraFqid = camera;
        }

        public override async Task<bool> ExecuteAsync()
        {
            try
            {
                IDeviceDriver deviceDriver = this.GetDeviceDriver(ActionItemFqid);
                // Both probes always run one after the other, even when the PTZ probe already
                // succeeds, so the optics flag is always set.
                bool ptzCameraHasAutofocus = await this.IsPtzCameraAsync(deviceDriver);
                bool fixedCameraHasAutofocus = await this.IsFixedCameraAsync(deviceDriver);
                if (ptzCameraHasAutofocus || fixedCameraHasAutofocus)
                {
                    // When both probes succeed, the PTZ request is used.
                    string requestPath = this.GetPathAndQuery(ptzCameraHasAutofocus, out var requestQuery);
                    await this.SendPostAsync(deviceDriver, requestPath, requestQuery);
                    return true;
                }

                return false;
            }
            catch (DeviceDriverException e)
            {
                // Driver failures are logged; expected ones turn into false, and the rest
                // propagate to the caller.
                Log.Error("Failed to query camera parameters for " + this.GetDeviceName() + ": " + e.Message);

                if (!IsExpectedDriverCommandException(e))
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the path and sets the query through the out parameter: the fixed PTZ pair, or
        /// the optics pair chosen by the API flag.
        /// </summary>
        private string GetPathAndQuery(bool ptzCameraHasAutofocus, out string requestQuery)
        {
            string requestPath;
            if (ptzCameraHasAutofocus)
            {
                requestPath = "telvonex-cgi/com/ptz.cgi";
                requestQuery = "autofocus=on";
            }
            else
            {
                requestPath = this.GetFixedCameraPath();
                requestQuery = this.GetFixedCameraCommand();
            }

            return requestPath;
        }

        private async Task<bool> IsFixedCameraAsync(IDeviceDriver deviceDriver)
        {
            // Try new optics API first
            if (await this.HasNewOpticsApiSupportAsync(deviceDriver))
            {
                this.useNewOpticsControlApi = true;
                return true;
            }

            // Reset here so a value left over from an earlier execution cannot pick the wrong API.
            this.useNewOpticsControlApi = false;
            return await this.HasOldOpticsApiSupportAsync(deviceDriver);
        }

        private async Task<bool> HasNewOpticsApiSupportAsync(IDeviceDriver deviceDriver)
        {
            string data = string.Empty;
            try
            {
                // An empty or null reply counts as no support.
                data = await deviceDriver.SendPostCommandAsync("telvonex-cgi/opticscontrol.cgi", "{ \"apiVersion\": \"1.0\", \"method\": \"getCapabilities\" }");
                if (string.IsNullOrEmpty(data))
                {
                    return false;
                }

                var jObj = JObject.Parse(data);
                // Reads the capability strings of the first optics entry; a missing token means
                // the camera sent an error object, whose message is logged.
                var capabilities = jObj.SelectToken("data.optics[0].capabilities")?.Values<string>();
                if (capabilities != null)
                {
                    // A prefix match, so any capability starting with "calibrateFocus" is enough.
                    return capabilities.Any(category => category.StartsWith("calibrateFocus"));
                }

                Log.Error("Camera error when querying optics capabilities: " + jObj.SelectToken("error.message")?.ToString());
            }
            catch (DeviceDriverException e)
            {
                Log.Error("Failed to query new optics API for " + this.GetDeviceName() + ": " + e.Message);
            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Log.Error("Failed to parse optics capabilities for " + this.GetDeviceName() + ": " + e.Message);
            }

            // Reached after a logged error or a reply without capabilities; both mean no support.
            return false;
        }

        private async Task<bool> HasOldOpticsApiSupportAsync(IDeviceDriver deviceDriver)
        {
            try
            {
                string opticsSetupGroupName = "Properties.ImageSource.OpticsSetup";
                string parameters = await deviceDriver.SendGetCommandAsync("telvonex-cgi/view/param.cgi", "action=list&group=" + opticsSetupGroupName);

                // Either focus flag set to yes in the parameter listing counts as support.
                return parameters.Contains("OpticsSetup.Focus=yes") || parameters.Contains("OpticsSetup.ElectroFocus=yes");
            }
            catch (DeviceDriverException e)
            {
                Log.Error("Failed to query old optics API for " + this.GetDeviceName() + ": " + e.Message);
                return false;
            }
        }

        private string GetFixedCameraCommand()
        {
            if (this.useNewOpticsControlApi)
            {
                return "{\"apiVersion\":\"1.0\",\"method\":\"performAutofocus\",\"params\":{\"optics\":[{\"opticsId\":\"0\"}]}}";
            }

            string command = "autofocus=perform";
            Camera camera = new Camera(this.cameraFqid);
            // The source number is the camera's channel plus one, so channel 0 sends
            // "autofocus=perform&source=1".
            command += string.Format("&source={0}", camera.Channel + 1);
            return command;
        }

        private string GetFixedCameraPath()
        {
            if (this.useNewOpticsControlApi)
            {
                return "telvonex-cgi/opticscontrol.cgi";
            }

            return "telvonex-cgi/opticssetup.cgi";
        }


        private async Task<bool> IsPtzCameraAsync(IDeviceDriver deviceDriver)
        {
            try
            {
                string infoResponse = await deviceDriver.SendGetCommandAsync("telvonex-cgi/com/ptz.cgi", "info=1");
                // Multiline makes ^ match at each line start, so an autofocus line anywhere in the
                // info reply matches.
                return Regex.IsMatch(infoResponse, "^autofocus", RegexOptions.Multiline);
            }
            catch (DeviceDriverException e)
            {
                // Logged only at debug level, and treated as not PTZ so the fixed probe still
                // decides.
                Log.Debug("Failed to query PTZ info for " + this.GetDeviceName() + ": " + e.Message);
                return false;
            }
        }
    }
}
