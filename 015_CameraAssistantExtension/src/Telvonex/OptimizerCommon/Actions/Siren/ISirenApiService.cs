/*
 * Contract for querying a siren through a device driver: asynchronous requests for its version
 * strings and its profiles, each cancellable with an optional token.
 */
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Util;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Actions.Siren
{
    public interface ISirenApiService
    {
        Task<List<string>> RequestVersionAsync(IDeviceDriver deviceDriver, CancellationToken ct = default);
        Task<List<Profile>> RequestProfilesAsync(IDeviceDriver deviceDriver, CancellationToken ct = default);
    }
}
