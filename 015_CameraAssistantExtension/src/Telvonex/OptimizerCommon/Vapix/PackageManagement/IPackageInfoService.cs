/*
 * Contract for listing packages asynchronously with optional cancellation.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
    internal interface IPackageManagement
    {
        Task<IEnumerable<PackageInfo>> ListAsync(CancellationToken ct = default);
    }

    /// <summary>
    /// EnumMember maps the members to the lowercase texts "active", "inactive" and "failed" for
    /// serializers that honour it.
    /// </summary>
    internal enum State
    {
        [System.Runtime.Serialization.EnumMember(Value = "active")]
        Active,
        [System.Runtime.Serialization.EnumMember(Value = "inactive")]
        Inactive,
        [System.Runtime.Serialization.EnumMember(Value = "failed")]
        Failed

    }
}
