/*
 * Internal asynchronous fetch of the WellKnownUriConfiguration used for service discovery.
 */
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.ServiceDiscovery
{
    internal interface IWellKnownUriService
    {
        Task<WellKnownUriConfiguration> GetConfigurationAsync();
    }
}
