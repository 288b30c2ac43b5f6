/*
 * Fetches values for a property collection from a device through its driver, asynchronously.
 */
using Telvonex.OptimizerCommon.Network;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceDiagnostics.Private
{
    internal interface IParameterService
    {
        Task<PropertyCollection> FetchAsync(IDeviceDriver deviceDriver, PropertyCollection propertyCollection);
    }
}
