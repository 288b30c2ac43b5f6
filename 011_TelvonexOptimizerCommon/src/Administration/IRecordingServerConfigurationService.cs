using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Finds, adds and removes the hardware of a recording server and finds its hardware drivers.
    /// Ids are compared without regard to case.
    /// </summary>
    public interface IRecordingServerConfigurationService
    {
        bool TryGetHardwareDriverById(ConfigurationItem recordingServer, string driverId, out ConfigurationItem hardwareDriver);

        bool TryGetHardwareById(ConfigurationItem recordingServer, string hardwareId, out ConfigurationItem hardware);

        /// <summary>
        /// Adds hardware at the address with the driver at driverPath and returns it; throws when
        /// the server does not add it.
        /// </summary>
        ConfigurationItem AddHardware(ConfigurationItem recordingServer, string address, string driverPath, string userName, string password);

        void DeleteHardware(ConfigurationItem hardware);
    }
}
