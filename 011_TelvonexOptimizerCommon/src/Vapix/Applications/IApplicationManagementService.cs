/*
 * Declares the application Status and LicenseStatus enums, whose EnumMember attributes fix the
 * text each member serializes to, and an internal contract that lists application info
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Vapix.Applications {
    public enum Status {
        [EnumMember(Value = "Running")]
        Running,
        [EnumMember(Value = "Stopped")]
        Stopped,
        [EnumMember(Value = "Idle")]
        Idle
    }

    /// <summary>
    /// Each EnumMember value repeats its member name exactly, so License text such as "Custom" maps
    /// straight to the same-named member.
    /// </summary>
    public enum LicenseStatus {
        [EnumMember(Value = "Valid")]
        Valid,
        [EnumMember(Value = "Invalid")]
        Invalid,
        [EnumMember(Value = "Missing")]
        Missing,
        [EnumMember(Value = "Custom")]
        Custom,
        [EnumMember(Value = "None")]
        None,
    }

    /// <summary>
    /// Internal, so only this assembly can implement or call it.
    /// </summary>
    internal interface IApplicationManagementService {
        Task<IEnumerable<ApplicationInfo>> ListAsync(CancellationToken ct = default);
    }
}
