namespace CameraAssistantExtension.ListManagement.LicensePlate.Services
{
    /// <summary>
    /// Kinds of license plate list a device can hold.
    /// </summary>
    internal enum LicensePlateListType
    {
        Allow,
        Block,
        Custom
    }
    /// <summary>
    /// Explicit values keep the error codes stable if members are reordered; None means no failure.
    /// </summary>
    internal enum LicensePlateDeviceErrorType
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 0,
        /// <summary>
        /// It is not possible to add additional license plates to the list.
        /// </summary>
        TooManyPlates = 1,
        /// <summary>
        /// No ACAP detected in the device and list management is not possible.
        /// </summary>
        NoAcapFound = 2,
        /// <summary>
        /// There is an issue in the camera-driver connection and it is not possible to acquire list information
        /// </summary>
        DriverError = 3,
    }
}
