/*
 * Contract for listing application info asynchronously, with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Vapix.Applications
{
    internal interface IApplicationManagementService
    {
        Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default);
    }
}
