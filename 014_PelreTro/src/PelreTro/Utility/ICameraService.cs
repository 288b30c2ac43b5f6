using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    /// <summary>
    /// What the view item knows of its camera: model, stream settings and the kind of lens.
    /// </summary>
    internal interface ICameraService
    {
        string ModelName { get; }
        double Framerate { get; }
        bool IncludeDate { get; }
        bool IncludeTime { get; }
        Size Resolution { get; }
        List<string> SupportedResolutions { get; }
        bool ZipstreamDynamicFPS { get; }

        bool PopulateCameraProperties(Item selectedCamera);
        bool IsFasettCamera();
        bool IsStitching();
    }
}
