/*
 * Internal message kinds for discovery and data exchanges, each as a query or a result. EnumMember
 * texts match the names, and Unknown is zero.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    internal enum MessageType
    {
        [EnumMember(Value = "Unknown")] Unknown,
        [EnumMember(Value = "DiscoveryQuery")] DiscoveryQuery,
        [EnumMember(Value = "DiscoveryResult")] DiscoveryResult,
        [EnumMember(Value = "DataQuery")] DataQuery,
        [EnumMember(Value = "DataResult")] DataResult
    }
}
