/*
 * Event arguments carrying an optional library feature; the default null serves events that have
 * no feature.
 */
using System;
using OSC = CameraAssistantExtension.OperatorControls.Services.Library;

namespace CameraAssistantExtension.OperatorControls.UI.OscLibrary
{
    public class FeatureEventArgs : EventArgs
    {
        public FeatureEventArgs(OSC.LibraryFeature feature = null)
        {
            Feature = feature;
        }

        public OSC.LibraryFeature Feature { get; }
    }
}
