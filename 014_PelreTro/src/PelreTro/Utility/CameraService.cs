/*
 * Works out a camera's model and reads its device settings through HardwareConfigurationServiceEx,
 * then keeps the results in public properties for later use. PopulateCameraProperties is the entry
 * point: it gets the model, then passes the device settings to ReadProperties, which picks values
 * by display name and hands resolution parsing to SetResolution. If no model was found, a regex
 * over the camera's display name supplies one. IsFasettCamera and IsStitching only give meaningful
 * answers after ModelName has been populated, and the outcome is reported to Tracker.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    [Localizable(false)]
    internal class CameraService : ICameraService
    {
        public double Framerate { get; set; }
        public bool IncludeDate { get; set; }
        public bool IncludeTime { get; set; }

        /// <summary>
        /// Created once in the constructor, and every model and settings lookup goes through this
        /// one instance.
        /// </summary>
        private readonly HardwareConfigurationServiceEx hardwareConfigService;
        private Point aPoint = new Point(0, 0);
        public string ModelName { get; set; } = "";
        public Size Resolution { get; set; } = Size.Empty;
        public bool ZipstreamDynamicFPS { get; private set; }
        public List<string> SupportedResolutions { get; set; } = new List<string>();

        public CameraService()
        {
            hardwareConfigService = new HardwareConfigurationServiceEx();
        }

        public bool PopulateCameraProperties(Item selectedCamera)
        {
            // Reported to Tracker below, so the two lookup paths can be told apart.
            var nameSetFromNiceName = false;
            var isTelvonexDevice = false;
            if (selectedCamera != null)
            {
                try
                {
                    isTelvonexDevice = hardwareConfigService.IsTelvonexDevice(selectedCamera.FQID, out var model, out var kitId, out var isExternalIo);
                    // Collapses a doubled vendor prefix, so "TELVONEX TELVONEX M3818" becomes
                    // "TELVONEX M3818".
                    ModelName = model.Replace("TELVONEX TELVONEX", "TELVONEX");
                    ReadProperties(hardwareConfigService.GetDeviceSettings(selectedCamera.FQID));
                }
                catch (Exception ex)
                {
                    // If the exception comes from GetDeviceSettings after ModelName was already
                    // set, the model is kept and the name-based fallback below is skipped.
                    Log.Error("Could not get camera properties! Too old client (<2014) or management server could not be reached or no access for current user," + ((string.IsNullOrEmpty(ModelName) ? " trying to get model from nice name instead. " : " ") + ex.Message));
                }
            }
            // The name-based fallback runs only when a camera was given.
            if (selectedCamera != null && string.IsNullOrEmpty(ModelName))
            {
                nameSetFromNiceName = PopulateCameraNameFromNiceName(selectedCamera);
            }

            Tracker.Instance.SetProperty("Camera Model", ModelName);
            var props = new Dictionary<string, string>
            {
                { "CameraNameSetFromNiceName", nameSetFromNiceName.ToString() },
                { "IsTelvonexDevice", isTelvonexDevice.ToString() }
            };
            Tracker.Instance.TrackEvent("Camera Model Info", props);

            // Success means only that a model name is known, even if the settings could not be
            // read.
            return !String.IsNullOrEmpty(ModelName);
        }

        private bool PopulateCameraNameFromNiceName(Item selectedCamera)
        {
            // Case-insensitive, so a display name such as "Lobby telvonex p3827 entrance" yields
            // "telvonex p3827", with the casing of the name kept.
            var regex = new Regex(@"TELVONEX [MPQ]\d{4}", RegexOptions.Compiled | RegexOptions.IgnoreCase);
            if (regex.Matches(selectedCamera.Name).Count > 0)
            {
                // Only the first match is used when the name contains several model-like
                // substrings.
                ModelName = regex.Matches(selectedCamera.Name)[0].Value;
            }
            else
            {
                Log.Error("Could not get camera model from nice name! " + selectedCamera.Name);
            }
            // When nothing matched, ModelName keeps its earlier value, which is empty when called
            // from PopulateCameraProperties, so this returns false.
            return !string.IsNullOrEmpty(ModelName);
        }

        public bool IsFasettCamera()
        {
            // A plain substring test, so any model containing "3807" counts.
            return ModelName.Contains("3807");
        }

        public bool IsStitching()
        {
            // Every check except "P3827" is a bare number, so "TELVONEX M3818" and "TELVONEX
            // Q3818" both count as stitching.
            return IsFasettCamera() || ModelName.Contains("3818") || ModelName.Contains("3819") || ModelName.Contains("3839") || ModelName.Contains("P3827");
        }

        private void ReadProperties(Property[] properties)
        {
            try
            {
                if (properties != null)
                {
                    // Properties that are absent keep their previous values, and an exception
                    // partway through leaves the earlier assignments in place.
                    foreach (Property prop in properties)
                    {
                        if (prop.DisplayName == "Frames per second")
                        {
                            Framerate = Converter.StringToDouble(prop.Value);
                        }
                        else if (prop.DisplayName == "Include Date")
                        {
                            // Exact, case-sensitive comparison, so only "yes" sets the flag.
                            IncludeDate = prop.Value.Equals("yes");
                        }
                        else if (prop.DisplayName == "Include Time")
                        {
                            IncludeTime = prop.Value.Equals("yes");
                        }
                        else if (prop.DisplayName == "Zipstream FPS mode")
                        {
                            ZipstreamDynamicFPS = prop.Value.Equals("dynamic");
                        }
                        else if (prop.DisplayName == "Resolution")
                        {
                            Resolution = SetResolution(prop);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Could not read camera properties! Too old client (<2014) or management server could not be reached or no access for current user. Framerate is instead calculated from timestamps.", ex);
            }
        }

        private Size SetResolution(Property prop)
        {
            double width = 0;
            double height = 0;

            try
            {
                // Records every selectable resolution the device offers, not just the current one.
                foreach (ValueTypeInfo valueTypeInfo in prop.ValueTypeInfos)
                {
                    SupportedResolutions.Add(valueTypeInfo.Value);
                }
                if (prop.Value.Length > 0 && prop.Value.ToLowerInvariant().Contains("x"))
                {
                    // "1920x1080" splits into width 1920 and height 1080; any parts after the
                    // second are ignored.
                    var splits = prop.Value.Split(new[] { 'x', 'X' });
                    width = Converter.StringToDouble(splits[0]);
                    height = Converter.StringToDouble(splits[1]);
                }
            }
            catch (Exception e)
            {
                Tracker.Instance.TrackError("Resolution could not be retrieved.", e);
            }
            // A value without an "x", or a failure before parsing, returns 0 by 0; the doubles are
            // truncated by the int casts.
            return new Size((int)width, (int)height);
        }
    }
}
