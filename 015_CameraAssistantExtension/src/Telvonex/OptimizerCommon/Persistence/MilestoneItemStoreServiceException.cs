/*
 * An exception that carries a message and an optional inner exception, which is null when omitted.
 */
namespace Telvonex.OptimizerCommon.Persistence
{
    using System;

    [Serializable]
    public class MilestoneItemStoreServiceException : Exception
    {
        public MilestoneItemStoreServiceException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
