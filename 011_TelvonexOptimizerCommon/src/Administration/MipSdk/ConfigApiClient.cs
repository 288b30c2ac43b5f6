using System;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using VideoOS.ConfigurationAPI;
using VideoOS.ConfigurationApi.ClientService;

namespace Telvonex.OptimizerCommon.Administration.MipSdk
{
    /// <summary>
    /// Client of the management server's configuration API. Set ServerAddress and Serverport,
    /// then call Initialize once before any other call.
    /// </summary>
    [Localizable(false)]
    public class ConfigApiClient
    {
        private IConfigurationService service;

        public string ServerAddress { get; set; }

        public int Serverport { get; set; }

        /// <summary>
        /// Connects to the server; communication errors pass to the caller.
        /// </summary>
        public void Initialize()
        {
            service = new ConfigurationServiceClient(ServerAddress, Serverport);
            Log.Debug($"Configuration API client connected to {ServerAddress}:{Serverport}");
        }

        /// <summary>
        /// Returns null when no item has the path.
        /// </summary>
        public ConfigurationItem GetItem(string path)
        {
            return Service.GetItem(path);
        }

        /// <summary>
        /// Returns null when no item has the path.
        /// </summary>
        public ConfigurationItem[] GetChildItems(string path)
        {
            return Service.GetChildItems(path);
        }

        public ValidateResult ValidateItem(ConfigurationItem item)
        {
            return Service.ValidateItem(item);
        }

        /// <summary>
        /// Saves the item; the result holds the item as stored.
        /// </summary>
        public ValidateResult SetItem(ConfigurationItem item)
        {
            return Service.SetItem(item);
        }

        /// <summary>
        /// Runs one of the item's methods; the result is the form to fill or the task started.
        /// </summary>
        public ConfigurationItem InvokeMethod(ConfigurationItem item, string methodId)
        {
            return Service.InvokeMethod(item, methodId);
        }

        private IConfigurationService Service =>
            service ?? throw new InvalidOperationException("ConfigApiClient is not initialized");
    }
}
