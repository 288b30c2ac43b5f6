/*
 * Reports the connection count and asynchronously requests the machine list, waiting for the given
 * TimeSpan.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.SystemControl
{
    public interface ISystemManager
    {
        int ConnectionCount { get; }
        Task<ICollection<Machine>> RequestMachineListAsync(
            System.TimeSpan wait);
    }
}
