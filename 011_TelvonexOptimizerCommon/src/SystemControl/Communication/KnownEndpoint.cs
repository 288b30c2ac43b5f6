namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Each member needs its own lookup in the endpoint service.
    /// </summary>
    public enum KnownEndpoint
    {
        EventServer
        // See https://developer.milestonesys.com/s/question/0D50R00008teovBSAQ/how-to-obtain-fqid-of-eventserver-from-mip-sdk
        // for hints on how to add more endpoints.
    }
}
