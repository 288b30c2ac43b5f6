/*
 * Decides whether a physical device and a design item are the same model by comparing a short
 * model code taken from each name, lower-cased.
 */
using CameraAssistantExtension.SiteDesigner.Api;
using System;
using System.Text.RegularExpressions;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    internal class DevicePairingHelper
    {
        private static readonly Regex ModelRegex = new Regex(@"([a-z][0-9]{1,4})");

        /// <summary>
        /// Returns the first match of a letter followed by one to four digits, or an empty string
        /// if there is none. Example: "ABC Q1234-E" becomes "q1234". Because the match is greedy up
        /// to four digits, "q12345" yields "q1234".
        /// </summary>
        public static string GetShortModel(string modelName)
        {
            string shortName = string.Empty;

            // Matches a letter followed by one to four digits, e.g. p1375
            var match = ModelRegex.Match(modelName.ToLowerInvariant());
            if (match.Success)
            {
                shortName = match.Value;
            }

            return shortName;
        }

        /// <summary>
        /// Two names that both lack the pattern reduce to empty strings and therefore compare as
        /// the same model.
        /// </summary>
        public static bool IsSameModel(DeviceToPairViewModel deviceToPair, SdItem designDevice)
        {
            return GetShortModel(deviceToPair.Model) == GetShortModel(designDevice.ShortName);
        }
    }
}
