/*
 * Picks the stream resolution to request for a dewarped view. Init stores the sensor size and the
 * mode flag, and thins the camera's "WxH" list into supportedResolutions. OutPutResolutionDynamic
 * then derives a target height from the view size, the field-of-view values and EffectLevel, and
 * returns the first kept size taller than that target. It returns the sensor size when dynamic
 * resolution is off, when the view has no height, when the target reaches 90% of the sensor
 * height, or when no kept size fits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PelreTro.Utility
{
    /// <summary>
    /// This class determines which is the optimal resolution to request when using dynamic resolution.
    /// </summary>
    internal class ResolutionService : IResolutionService
    {
        /// <summary>
        /// Set by Init. True bases the target on the vertical field of view and the view height;
        /// false bases it on the horizontal field of view and the view width.
        /// </summary>
        private bool calculateOptimalResolutionBasedOnFovY;

        /// <summary>
        /// Sensor resolution
        /// </summary>
        public Size CameraResolution { get; set; }

        public double EffectLevel { get; set; } = 1.0;
        public double FieldOfViewX { get; set; }
        public bool UseDynamicResolution { get; set; } = true;
        public bool DynamicResolutionEnabled { get; set; } = true;
        /// <summary>
        /// Filled by Init and then reversed, so a list supplied largest first is searched smallest
        /// first.
        /// </summary>
        private List<Size> supportedResolutions = new List<Size>();

        public Size OutPutResolutionDynamic
        {
            get
            {
                var resolution = CameraResolution;
                if (DynamicResolutionEnabled && UseDynamicResolution)
                {
                    if (ViewResolution.Height > 0)
                    {
                        double dynamicResolution;

                        // EffectLevel blends two heights. At 0 the target is the plain view
                        // height; at 1 it is the view height scaled by FieldOfViewMax over the
                        // vertical field of view.
                        if (calculateOptimalResolutionBasedOnFovY)
                        {
                            // Calculate vertical FOV from horizontal FOV using aspect ratio
                            double viewAspectRatio = (double)ViewResolution.Width / ViewResolution.Height;
                            double verticalFOV = FieldOfViewX / viewAspectRatio;
                            
                            // Calculate vertical resolution based on vertical FOV
                            double windowResHeightSetting = ViewResolution.Height * FieldOfViewMax / verticalFOV;
                            double windowResHeightOptimized = ViewResolution.Height;
                            dynamicResolution = EffectLevel * windowResHeightSetting + (1.0 - EffectLevel) * windowResHeightOptimized;
                        }
                        else
                        { 
                            double windowResWidthOptimized = ViewResolution.Width;
                            double windowResWidthSetting = ViewResolution.Width * FieldOfViewMax / FieldOfViewX;
                            // Example: an 800-wide view with FieldOfViewMax 90, FieldOfViewX 180
                            // and EffectLevel 1 gives 800 * 90 / 180 = 400. With a 2000x2000
                            // sensor the ratio is 1, so the target height is 400.
                            dynamicResolution = (EffectLevel * windowResWidthSetting + (1.0 - EffectLevel) * windowResWidthOptimized) * ((double)CameraResolution.Height / (double)CameraResolution.Width);
                        }

                        //Set a threshold for use of dynamic resolution
                        //Needed to avoid the portal getting stuck in low resolution mode when used in part of screen and controlled with pan
                        if (dynamicResolution < (CameraResolution.Height * 0.9 ))
                        {
                            foreach (var resItemSize in supportedResolutions)
                            {
                                // An entry as tall as the sensor ends the search with the sensor's
                                // own size. In the example, with kept heights 480, 1024 and 2000,
                                // the check reaches 480 first and, since 480 is above 400, picks
                                // it.
                                if (resItemSize.Height >= CameraResolution.Height)
                                {
                                    resolution = CameraResolution;
                                    break;
                                }

                                if (resItemSize.Height > dynamicResolution)
                                {
                                    resolution.Width = resItemSize.Width;
                                    resolution.Height = resItemSize.Height;
                                    break;
                                }
                            }
                        }
                    }
                }

                return resolution;
            }
        }

        public Size ViewResolution { get; set; }

        public double FieldOfViewMax { get; set; }

        public void Init(Size cameraResolution, List<string> resolutions, bool calculateOptimalResolutionBasedOnHeight)
        {
            CameraResolution = cameraResolution;
            calculateOptimalResolutionBasedOnFovY = calculateOptimalResolutionBasedOnHeight;
            double prevMaxHeight = 0;
            for (int i = 0; i < resolutions.Count; ++i)
            {
                char[] delimiters = { 'x', 'X' };
                string[] wh = resolutions[i].Split(delimiters);
                // Entries without an x or X are skipped and leave prevMaxHeight unchanged. Any
                // parts after the second are ignored.
                if (wh.Length < 2)
                {
                    Tracker.Instance.TrackError("Resolution Parsing Error", null, resolutions[i] ?? "");
                    continue;
                }

                try
                {
                    var size = new Size(Int32.Parse(wh[0]), Int32.Parse(wh[1]));
                    // Keeps the first and last parsed entries, plus any entry below 80% of the
                    // last kept height. From 1920x1080, 1600x900, 1280x720, 800x450 it keeps 1080,
                    // skips 900 (not below 864), and keeps 720 and 800x450; reversing gives
                    // 800x450, 1280x720, 1920x1080.
                    if (i == 0 || i == resolutions.Count - 1 || size.Height < (prevMaxHeight * 0.8))
                    {
                        supportedResolutions.Add(size);
                        prevMaxHeight = size.Height;
                    }
                }
                catch (Exception exception)
                {
                    Tracker.Instance.TrackError("Invalid Resolution", exception, resolutions[i] + " : " + wh[0] + " x " + wh[1]);
                }
            }
            supportedResolutions.Reverse();
        }
    }
}
