namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    /// <summary>
    /// Unknown has value 0, so an unset or unknown vehicle type, including the old "Car" case, maps
    /// to Unknown.
    /// </summary>
    public enum VehicleType
    {
        /// <summary>
        /// This class exists for backwards compatibility where "Car" used to be "Classification.VehicleType= Unknown", and
        /// this is mapped to VehicleType.Unknown.
        /// </summary>
        Unknown,
        Bus,
        Car,
        Truck,
        Bicycle,
        Motorcycle,

        /// <summary>
        /// Bicycle, motorcycle, scooter
        /// </summary>
        Bike
    }
}
