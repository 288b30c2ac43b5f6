/*
 * Implements IResolutionService with fixed 0x0 sizes: CameraResolution and OutPutResolutionDynamic
 * always return 0x0, and Init ignores its arguments.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PelreTro.Utility
{
    internal class OfflineResolutionService : IResolutionService
    {
        /// <summary>
        /// Sensor resolution
        /// </summary>
        public Size CameraResolution => new Size(0, 0);
        public double EffectLevel { get; set; }

        public double FieldOfViewX { get; set; }

        /// <summary>
        /// Unlike ResolutionService, the flags, effect level and field-of-view properties here only
        /// store what callers assign; no calculation reads them.
        /// </summary>
        public Size OutPutResolutionDynamic
        {
            get
            {
                return new Size(0, 0);
            }
        }

        public bool UseDynamicResolution { get; set; }
        public bool DynamicResolutionEnabled { get; set; }

        public double FieldOfViewMax { get; set; }

        public void Init(Size resolution, List<string> supportedResolutions, bool calculateOptimalResolutionBasedOnHeight)
        {
            // Not applicable for offline
        }

        public Size ViewResolution { get; set; } = new Size(0, 0);
    }
}
