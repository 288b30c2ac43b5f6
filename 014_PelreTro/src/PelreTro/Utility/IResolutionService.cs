using System.Collections.Generic;
using System.Drawing;

namespace PelreTro.Utility
{
    /// <summary>
    /// Chooses the stream resolution to ask for from the view size, field of view and effect level.
    /// </summary>
    internal interface IResolutionService
    {
        Size CameraResolution { get; }
        double EffectLevel { get; set; }
        double FieldOfViewX { get; set; }
        double FieldOfViewMax { get; set; }
        bool UseDynamicResolution { get; set; }
        bool DynamicResolutionEnabled { get; set; }
        Size OutPutResolutionDynamic { get; }
        Size ViewResolution { get; set; }

        void Init(Size cameraResolution, List<string> resolutions, bool calculateOptimalResolutionBasedOnHeight);
    }
}
