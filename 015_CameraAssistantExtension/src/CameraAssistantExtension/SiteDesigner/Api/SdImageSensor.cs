/*
 * Immutable per-sensor placement data for an installation point, read from JSON. It holds the
 * sensor Index plus target distance and height, rotation, and horizontal and vertical field of
 * view, stored exactly as received with no unit conversion or range checks.
 */
using System;
using Newtonsoft.Json;

namespace CameraAssistantExtension.SiteDesigner.Api
{
    public class SdImageSensor
    {
        [JsonConstructor]
        public SdImageSensor(int index, double targetDistance, double targetHeight, double rotation, double horizontalFov, double verticalFov)
        {
            Index = index;
            TargetDistance = targetDistance;
            TargetHeight = targetHeight;
            Rotation = rotation;
            HorizontalFov = horizontalFov;
            VerticalFov = verticalFov;
        }

        public int Index { get; }
        public double TargetDistance { get; }
        public double TargetHeight { get; }
        public double Rotation { get; }
        public double HorizontalFov { get; }
        public double VerticalFov { get; }
    }
}
