/*
 * Names three audit outcomes: Success, Failure and StatusQuo.
 */
namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    public enum AuditStatus
    {
        Success,
        Failure,
        StatusQuo
    }
}
