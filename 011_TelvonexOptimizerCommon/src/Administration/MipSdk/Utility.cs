using System.ComponentModel;
using VideoOS.ConfigurationAPI;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    [Localizable(false)]
    public static class Utility
    {
        /// <summary>
        /// Reads the hardware's password from the server; the item the caller holds may be older.
        /// Returns null when the server gives none.
        /// </summary>
        public static string GetPassword(ConfigurationItem hardware, ConfigApiClient client)
        {
            ConfigurationItem current = client.GetItem(hardware.Path) ?? hardware;
            return ConfigApiHelper.GetProperty(current, "Password")?.Value;
        }
    }
}
