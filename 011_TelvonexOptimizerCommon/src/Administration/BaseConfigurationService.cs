using VideoOS.Platform;
using Telvonex.OptimizerCommon.Administration.MipSdk;

namespace Telvonex.OptimizerCommon.Administration
{
    /// <summary>
    /// Base of the services that change one site's configuration. The configuration API client is
    /// connected on first use.
    /// </summary>
    public abstract class BaseConfigurationService
    {
        private ConfigApiClient configurationService;

        protected BaseConfigurationService(ServerId serverId)
        {
            ServerId = serverId;
        }

        protected ServerId ServerId { get; }

        protected ConfigApiClient ConfigurationService
        {
            get
            {
                if (configurationService == null)
                {
                    var client = new ConfigApiClient { ServerAddress = ServerId.ServerHostname, Serverport = ServerId.Serverport };
                    client.Initialize();
                    configurationService = client;
                }

                return configurationService;
            }
        }
    }
}
