namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Where an object was seen: the box around all its boxes (its habitat), the distance its
    /// centre travelled (image units) and its boxes over time.
    /// </summary>
    public class ObjectTrackingInfo
    {
        public ObjectTrackingInfo(Rectangle habitat, double travelDistance, BoundingBoxSequence boundingBoxSequence)
        {
            Habitat = habitat;
            TravelDistance = travelDistance;
            BoundingBoxSequence = boundingBoxSequence;
        }

        public Rectangle Habitat { get; }

        public double TravelDistance { get; }

        public BoundingBoxSequence BoundingBoxSequence { get; }
    }
}
