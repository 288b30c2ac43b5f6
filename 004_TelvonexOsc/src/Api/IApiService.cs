using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Osc.Data;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// The on-screen controls API of a device, see <see cref="ApiService"/>.
    /// </summary>
    public interface IApiService
    {
        event EventHandler<UserInputNeededEventArgs> OnUserInputNeeded;
        event EventHandler<FeatureChangedEventArgs> OnFeatureChanged;

        /// <summary>
        /// tree asks for the whole tree, disabled feature groups included; addLevels accepts the
        /// toggle-state features of feature description version 3.
        /// </summary>
        Task<FeatureGroup> RequestFeaturesAsync(IDeviceDriver deviceDriver, string locale, bool tree = false, bool addLevels = true, CancellationToken ct = default(CancellationToken));

        Task UpdateFeatureStatesAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup);

        Task<OscCapability> GetCapabilitiesAsync(IDeviceDriver deviceDriver, CancellationToken ct = default(CancellationToken));

        Task EnableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));

        Task DisableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));

        Task AddFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));

        Task RemoveFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken));

        Task<string> ExecuteFeatureAsync(IDeviceDriver deviceDriver, Feature feature, CancellationToken ct = default(CancellationToken));
    }
}
