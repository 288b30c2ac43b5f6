/*
 * Declares a package State enum and an internal contract that lists package info asynchronously,
 * cancellable through a token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.PackageManagement {
    public enum State {
        /// <summary>
        /// Serialized text is lowercase, so Active maps to "active".
        /// </summary>
        [EnumMember(Value = "active")]
        Active,
        [EnumMember(Value = "inactive")]
        Inactive,
        [EnumMember(Value = "failed")]
        Failed
    }

    internal interface IPackageManagement {
        Task<IEnumerable<PackageInfo>> ListAsync(CancellationToken ct = default);
    }
}
