/*
 * Answers every ICameraService query with empty, zero or false values and never reads the camera
 * item. Callers see a camera with no model, resolution or features, and SupportedResolutions hands
 * out a new empty list on each read.
 */
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform;

namespace PelreTro.Utility
{
    internal class OfflineCameraService : ICameraService
    {
        public string ModelName => string.Empty;

        public double Framerate => 0.0;
        public bool IncludeDate => false;
        public bool IncludeTime => false;
        public Size Resolution => Size.Empty;
        public List<string> SupportedResolutions => new List<string>();
        public bool ZipstreamDynamicFPS => false;

        public bool IsFasettCamera()
        {
            return false;
        }

        public bool IsStitching()
        {
            return false;
        }

        public bool PopulateCameraProperties(Item selectedCamera)
        {
            return false;
        }
    }
}
