// Stand-in for the VMS SDK (VideoOS.*): what a driver says about its hardware (product, settings, devices); the framework asks it. See the README.
using System.Collections.Generic;
using VideoOS.Platform.DriverFramework.Definitions;

namespace VideoOS.Platform.DriverFramework.Managers
{
    public abstract class ConfigurationManager
    {
        protected ConfigurationManager(Container container)
        {
            Container = container;
        }

        protected Container Container { get; }

        protected abstract ProductInformation FetchProductInformation();

        protected abstract IDictionary<string, string> BuildHardwareSettings();

        protected abstract ICollection<ISetupField> BuildFields();

        protected abstract ICollection<DeviceDefinitionBase> BuildDevices();

        /// <summary>The framework's calls.</summary>
        internal ProductInformation GetProductInformation() => FetchProductInformation();

        internal IDictionary<string, string> GetHardwareSettings() => BuildHardwareSettings();

        internal ICollection<DeviceDefinitionBase> GetDevices() => BuildDevices();
    }
}
