using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.SearchAgents.Configuration
{
    /// <summary>
    /// Consolidated metadata: the device's producer that sends one description per object (what the
    /// forensic search reads best) instead of a scene description per frame.
    /// </summary>
    public interface IConsolidatedMetadataConfiguration
    {
        Task<bool> IsSupportedAsync(CancellationToken ct = default);

        Task<bool> IsEnabledAsync(CancellationToken ct = default);

        /// <summary>
        /// Turns the producer on or off on all of the device's video channels.
        /// </summary>
        Task ConfigureAsync(bool enable, CancellationToken ct = default);
    }
}
