using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Reads and changes the connection settings of hardware items. The setters save on the
    /// server and throw when it refuses the change.
    /// </summary>
    public interface IHardwareConfigurationService
    {
        string GetUserName(ConfigurationItem hardware);
        void SetUserName(ConfigurationItem hardware, string userName);
        string GetPassword(ConfigurationItem hardware);
        void SetPassword(ConfigurationItem hardware, string password);
        void SetAddress(ConfigurationItem hardware, string address);
        ConfigurationItem GetHardwareById(string hardwareId);
        bool IsTelvonexDevice(ConfigurationItem hardware);
    }
}
