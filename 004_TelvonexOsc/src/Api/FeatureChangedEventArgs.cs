/*
 * Event data carrying the feature whose polled state or loading status just changed.
 */
using Telvonex.Osc.Data;
using System;

namespace Telvonex.Osc.Api
{
    public class FeatureChangedEventArgs : EventArgs
    {
        public FeatureChangedEventArgs(Feature feature)
        {
            Feature = feature;
        }
        public Feature Feature { get; }
    }
}
