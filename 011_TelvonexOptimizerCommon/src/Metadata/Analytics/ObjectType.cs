namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// Bicycle and Bike both exist; when mapping incoming data, keep the two apart as the docs
    /// below describe.
    /// </summary>
    public enum ObjectType
    {
        None,
        Animal,
        HumanFace,
        Human,

        /// <summary>
        /// Also knowns as 2-wheeled or 3 wheeled
        /// </summary>
        Bicycle,
        Vehicle,
        LicensePlate,
        /// <summary>
        /// Bicycle, motorcycle, scooter
        /// </summary>
        Bike
    }
}
