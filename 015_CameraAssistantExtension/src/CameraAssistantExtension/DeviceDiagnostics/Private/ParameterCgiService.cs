/*
 * Asks a device's param.cgi for four property groups in a single list request and copies any
 * values it finds into the given PropertyCollection under shorter keys. A non-empty reply marks
 * the device Online, and each of the four properties is added only if the regex finds it in the
 * text. The same collection instance is returned, so the caller's object is filled in place.
 */
using Telvonex.OptimizerCommon.Network;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    [Localizable(false)]
    internal class ParameterCgiService : IParameterService
    {

        public async Task<PropertyCollection> FetchAsync(IDeviceDriver deviceDriver, PropertyCollection propertyCollection)
        {
            var groups = "Properties.Firmware.Version," +
                "Properties.PackageManager.LicenseKeyManagement,Properties.System.Architecture,Properties.System.HardwareID";

            // param.cgi retrun string, parse using regex
            var param = await deviceDriver.SendGetCommandAsync("telvonex-cgi/param.cgi", $"action=list&group={groups}", default);
            // A null or empty reply adds nothing, not even Online, so the collection comes back
            // unchanged.
            if (!string.IsNullOrEmpty(param))
            {
                // AddProperty uses Dictionary.Add, so passing a collection that already holds any
                // of these keys throws ArgumentException.
                propertyCollection.AddProperty("Online", "Yes");
                if (TryParseParamCgiParameter(param, "Properties.Firmware.Version", out var version))
                {
                    propertyCollection.AddProperty("FirmwareVersion", version);
                }
                if (TryParseParamCgiParameter(param, "Properties.PackageManager.LicenseKeyManagement", out var licensekey))
                {
                    propertyCollection.AddProperty("PackageManager", licensekey);
                }
                if (TryParseParamCgiParameter(param, "Properties.System.Architecture", out var architecture))
                {
                    propertyCollection.AddProperty("Architecture", architecture);
                }
                if (TryParseParamCgiParameter(param, "Properties.System.HardwareID", out var hardwareId))
                {
                    propertyCollection.AddProperty("HardwareID", hardwareId);
                }
            }

            return propertyCollection;
        }

        private bool TryParseParamCgiParameter(string text, string propName, out string value)
        {
            // "." in "(.+)" does not match a newline, so the capture runs to the end of that line
            // only. For example, "Properties.Firmware.Version=10.2.1" followed by a newline yields
            // "10.2.1". Only the first match is used.
            var match = Regex.Match(text, propName + "=(.+)");
            if (match.Success)
            {
                value = match.Groups[1].Value;
                return true;
            }

            // On a miss the out value is empty rather than null, and the caller skips adding the
            // property.
            value = string.Empty;
            return false;
        }
    }
}
