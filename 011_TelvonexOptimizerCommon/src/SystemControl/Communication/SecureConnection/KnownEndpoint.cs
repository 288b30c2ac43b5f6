/*
 * Enum of endpoints, with a single member.
 */
namespace Telvonex.OptimizerCommon.SystemControl.Communication.SecureConnection
{
    public enum KnownEndpoint
    {
        /// <summary>
        /// As the first member with no explicit value, EventServer has the underlying value 0.
        /// </summary>
        EventServer
    }
}
