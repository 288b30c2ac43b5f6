/*
 * Feature management across several devices. It gathers installed features for a device list as
 * per-feature multi-device states, with cancellation. It enables or disables a feature and returns
 * the updated state, runs a feature on one device through its driver to get an install test
 * result, and sorts a state list.
 */
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using static CameraAssistantExtension.OperatorControls.Services.MultiDeviceFeatureState;

namespace CameraAssistantExtension.OperatorControls.Services
{
    internal interface IFeatureService
    {
        Task<List<MultiDeviceFeatureState>> GetInstalledFeaturesAsync(List<Device> deviceList, CancellationToken ct);
        Task<MultiDeviceFeatureState> EnableFeatureAsync(MultiDeviceFeatureState featureState);
        Task<MultiDeviceFeatureState> DisableFeatureAsync(MultiDeviceFeatureState featureState);
        Task<InstallTestResult> TryExecuteFeatureOnDeviceAsync(Feature feature, IDeviceDriver driver);
        List<MultiDeviceFeatureState> SortFeatures(List<MultiDeviceFeatureState> featureList);
    }
}
