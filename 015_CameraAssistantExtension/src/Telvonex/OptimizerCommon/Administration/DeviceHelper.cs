/*
 * Static helpers that turn platform kind GUIDs into Configuration API item type names, split a
 * device address into host and port, and sort a model name into a DeviceType by regex.
 * DeviceConfigurationItems uses the first two to build item paths and to reach interconnected
 * servers. HardwareConfigurationServiceEx uses the classifier.
 */
using Telvonex.OptimizerCommon.Util;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration
{
    [Localizable(false)]
    public class DeviceHelper
    {
        /// <summary>
        /// Applied to the lowercased model and not anchored, so it can match anywhere in the name.
        /// Groups 2, 4 and 6 capture the letter prefix of the first three alternatives, and group 7
        /// is the digits-only form.
        /// </summary>
        private static readonly Regex modelRegex = new Regex("(telvonex ([a-z]{1,2})\\d)|(telvonex(p)8221)|(telvonex telvonex ([a-z])\\d)|(telvonex \\d+)", RegexOptions.Compiled);
        private static readonly Regex addressRegex = new Regex(@"(?:(https*://))*([^:^/]+)(?::([0-9]+))*/*$", RegexOptions.Compiled);

        /// <summary>
        /// Only four kinds are mapped. Any other kind throws NotImplementedException, which passes
        /// out of the populate methods.
        /// </summary>
        public static string GetDeviceTypeKindName(Guid kind)
        {
            if (kind == Kind.Hardware)
            {
                return "Hardware";
            }

            if (kind == Kind.Camera)
            {
                return "Camera";
            }

            if (kind == Kind.Speaker)
            {
                return "Speaker";
            }

            if (kind == Kind.Output)
            {
                return "Output";
            }

            throw new NotImplementedException();
        }

        public static string GetHostFromAddress(string address, ref int port)
        {
            var match = addressRegex.Match(address);
            var portString = match.Groups[3].Value;
            if (!string.IsNullOrEmpty(portString))
            {
                int.TryParse(portString, out port);
            }

            var host = match.Groups[2].Value;
            return host;
        }

        /// <summary>
        /// Returns whether the regex matched. deviceType stays Generic unless a known prefix
        /// matched, and null or empty input returns false with Generic and not interconnected.
        /// </summary>
        public static bool IsTelvonexDevice(string modelName, out DeviceType deviceType, out bool isInterconnected)
        {
            deviceType = DeviceType.Generic;
            isInterconnected = false;
            if (string.IsNullOrEmpty(modelName))
            {
                return false;
            }

            // Compared case-insensitively and worked out whether or not the model matches the
            // regex.
            isInterconnected = modelName.ToLower().Contains("ICPDriverXPCO".ToLower());

            var matches = modelRegex.Match(modelName.ToLower());

            if (matches.Success)
            {
                // A model like "telvonex 1234" with no letter prefix counts as a camera.
                if (matches.Groups[7].Success)
                {
                    deviceType = DeviceType.Camera;
                }
                else
                {
                    // Only one of the three prefix groups can match, so the concatenation yields
                    // that group's letters, e.g. "telvonex q1615" gives "q".
                    var typeKey = matches.Groups[2].Value + matches.Groups[4].Value + matches.Groups[6].Value;
                    // For example, "telvonex d2050" gives "d", which is Radar, and "telvonexp8221"
                    // gives "p", which is Camera. A matched but unknown prefix such as "xy" stays
                    // Generic, yet the method still returns true.
                    switch (typeKey)
                    {
                        case "q":
                        case "p":
                        case "m":
                        case "f":
                        case "v":
                        case "fa":
                            deviceType = DeviceType.Camera;
                            break;
                        case "c":
                            deviceType = DeviceType.Speaker;
                            break;
                        case "d":
                            deviceType = DeviceType.Radar;
                            break;
                        default:
                            deviceType = DeviceType.Generic;
                            break;
                    }
                }
            }

            return matches.Success;
        }
    }
}
