/*
 * Reads a camera's text overlay settings through driver commands so the overlay area can be placed
 * and sized over the video. It first posts a JSON list request to the dynamic overlay endpoint.
 * When that returns entries, the last entry decides whether the overlay is enabled, its font size,
 * its size ratios and its position, either a named corner or custom coordinates. If no visible
 * dynamic overlay with text is found, the parameter CGI list is parsed line by line instead.
 * Results land in public properties that callers read after SetupTextOverlayExcludeAsync
 * completes.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Text.RegularExpressions;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;

namespace PelreTro.Utility
{
    internal class TextOverlay
    {
        public enum OverlayPosition
        {
            topLeft = 0,
            topRight = 1,
            bottomLeft = 2,
            bottomRight = 3,
            custom = 4
        }

        /// <summary>
        /// Declared as a field rather than a property so that Location.X and Location.Y can be
        /// assigned in place. It is a System.Windows.Point, so its coordinates are doubles.
        /// </summary>
        public Point Location;
        /// <summary>
        /// Both size values from the device are divided by this one width. For example, [540, 108]
        /// gives width and height ratios of 0.5 and 0.1.
        /// </summary>
        private const double textOverlayMaxWindowWidth = 1080.0;
        private readonly string command = "{\"apiVersion\":\"1.0\",\"method\":\"list\",\"params\":{}}";

        public bool IsBottom { get; set; }
        public bool IsRight { get; set; }
        public bool IsTextOverlayEnabled { get; set; }
        public bool IsDynamicTextOverlay { get; set; }
        public int TextOverlayLength { get; set; }
        public double TextOverlayRatioWidth { get; set; }
        public double TextOverlayRatioHeight { get; set; }
        public int PixelHeight { get; set; }
        public int FontSize { get; set; }
        public OverlayPosition OverlayPos { get; set; }
        internal async Task SetupTextOverlayExcludeAsync(FQID selectedCamera, CancellationToken ct = default)
        {
            try
            {
                IDeviceDriver driverCommandSender = new DriverCommandSender(selectedCamera);

                string dynamicOverlayResponse = await GetDynamicOverlayResponse(driverCommandSender, ct);

                // Any non-empty reply counts. If the reply holds no overlay data, the
                // null-conditional check below leaves the properties untouched.
                if (IsDynamicOverlay(dynamicOverlayResponse))
                {
                    TextOverlayData callStatusData = JsonConvert.DeserializeObject<TextOverlayData>(dynamicOverlayResponse);

                    if (callStatusData?.dataValue?.textOverlays?.Count > 0)
                    {
                        // Only the last overlay entry is used. It counts as enabled only when it
                        // is visible and has non-empty text; missing text compares as false.
                        IsTextOverlayEnabled = (callStatusData.dataValue.textOverlays.Last().visible &
                                                callStatusData.dataValue.textOverlays.Last().textToShow?.Length > 0);

                        if (IsTextOverlayEnabled)
                        {
                            IsDynamicTextOverlay = true;
                            SetOverlayLocationAndSize(callStatusData);
                        }
                    }
                }

                // The parameter CGI is the fallback whenever no dynamic overlay was taken, whether
                // the reply was empty, had no entries, or its last entry was hidden or blank.
                if (!IsDynamicTextOverlay)
                {
                    await SetupParamCgiTextOverlay(driverCommandSender, ct);
                }
            }
            catch (OperationCanceledException)
            {
                // Only cancellation, driver command failures and missing driver command types are
                // caught. Other exceptions, such as parse failures in the size or position
                // helpers, reach the caller.
                Log.Debug("SetupTextOverlayExclude cancelled, the view item is closing.");
            }
            catch (DriverCommandException driverCommandException)
            {
                Log.Error($"Error in SetupTextOverlayExclude: {driverCommandException.Message}");
            }
            catch (TypeLoadException typeLoadException)
            {
                Log.Info($"Driver Commands not supported: {typeLoadException.Message}");
            }
        }

        private void SetOverlayLocationAndSize(TextOverlayData callStatusData)
        {
            // Location is set first, then the font size, then the size ratios.
            ParseOverlayDataAndSetLocation(callStatusData);
            FontSize = callStatusData.dataValue.textOverlays.Last().fontSize;
            ParseAndSetOverlaySize(callStatusData);
        }
        private void ParseAndSetOverlaySize(TextOverlayData callStatusData)
        {
            JArray textOverlaySize = JsonConvert.DeserializeObject<JArray>(callStatusData.dataValue.textOverlays.Last().size.ToString());
            // The size is expected as a JSON array of two integers, width then height.
            TextOverlayRatioWidth = int.Parse(textOverlaySize[0].ToString()) / textOverlayMaxWindowWidth;
            TextOverlayRatioHeight = int.Parse(textOverlaySize[1].ToString()) / textOverlayMaxWindowWidth;
        }

        private void ParseOverlayDataAndSetLocation(TextOverlayData callStatusData)
        {
            if (OverlayDataIsDynamic(callStatusData, out var overlayPosition))
            {
                ParseAndSetCustomLocation(callStatusData);
            }
            else
            {
                SetFixedLocation(overlayPosition);
            }
        }

        private static bool OverlayDataIsDynamic(TextOverlayData callStatusData, out OverlayPosition overlayPosition)
        {
            // A position that names an enum value counts as fixed; anything else, such as a
            // coordinate array, counts as custom. Enum.TryParse is case-sensitive here, so the
            // name must match exactly.
            return !Enum.TryParse(callStatusData.dataValue.textOverlays.Last().position.ToString(), out overlayPosition);
        }

        /// <summary>
        /// Location uses -1..1 per telvonex, with -1 for left or top. IsRight and IsBottom are only set
        /// here, never cleared. A parsed "custom" name leaves Location unchanged.
        /// </summary>
        private void SetFixedLocation(OverlayPosition overlayPosition)
        {
            OverlayPos = overlayPosition;
            switch (overlayPosition)
            {
                case OverlayPosition.topLeft:
                    Location.X = -1.0;
                    Location.Y = -1.0;
                    break;
                case OverlayPosition.topRight:
                    Location.X = 1.0;
                    Location.Y = -1.0;
                    IsRight = true;
                    break;
                case OverlayPosition.bottomLeft:
                    Location.X = -1.0;
                    Location.Y = 1.0;
                    IsBottom = true;
                    break;
                case OverlayPosition.bottomRight:
                    Location.X = 1.0;
                    Location.Y = 1.0;
                    IsBottom = true;
                    IsRight = true;
                    break;
            }
        }

        private void ParseAndSetCustomLocation(TextOverlayData callStatusData)
        {
            // Reads a two-element array such as [-0.5, 0.8] and stores the coordinates as given.
            JArray textOverlayPosition = JsonConvert.DeserializeObject<JArray>(callStatusData.dataValue.textOverlays.Last().position.ToString());
            Location.X = double.Parse(textOverlayPosition[0].ToString());
            Location.Y = double.Parse(textOverlayPosition[1].ToString());
            OverlayPos = OverlayPosition.custom;
        }

        private static bool IsDynamicOverlay(string dynamicOverlayResponse)
        {
            return !string.IsNullOrEmpty(dynamicOverlayResponse);
        }
        private async Task SetupParamCgiTextOverlay(IDeviceDriver driverCommandSender, CancellationToken ct)
        {
            IsDynamicTextOverlay = false;
            // Each line of the form key=value becomes a match, and keys are matched by substring.
            // For example, a key containing Text.TextSize with the value medium sets FontSize to
            // 28. Unknown size values leave FontSize as it was.
            foreach (Match text_setting in Regex.Matches(await driverCommandSender.SendGetCommandAsync("telvonex-cgi/param.cgi", "action=list&group=Image.I0.Overlay,Image.I0.Text", ct), "^([^=]+)=(.*)$", RegexOptions.Multiline))
            {
                if (text_setting.Groups[1].Value.Contains("Text.TextEnabled"))
                {
                    IsTextOverlayEnabled = text_setting.Groups[2].Value == "yes";
                    continue;
                }
                if (text_setting.Groups[1].Value.Contains("Text.TextSize"))
                {
                    switch (text_setting.Groups[2].Value)
                    {
                        case "small":
                            FontSize = 20;
                            break;
                        case "medium":
                            FontSize = 28;
                            break;
                        case "large":
                            FontSize = 36;
                            break;
                    }
                    continue;
                }
                if (text_setting.Groups[1].Value.Contains("Text.Position"))
                {
                    // Only "bottom" is recognised, and IsRight is never set on this path.
                    IsBottom = text_setting.Groups[2].Value == "bottom";
                    continue;
                }
                if (text_setting.Groups[1].Value.Contains("Text.String"))
                {
                    TextOverlayLength = text_setting.Groups[2].Value.Length;
                    continue;
                }
            }
        }

        private async Task<string> GetDynamicOverlayResponse(IDeviceDriver driverCommandSender, CancellationToken ct)
        {
            // Returns the raw reply text; parsing is left to the caller.
            return await driverCommandSender.SendPostCommandAsync("telvonex-cgi/dynamicoverlay/dynamicoverlay.cgi?", command, ct);
        }
    }
}
