namespace Telvonex.OptimizerCommon.SystemControl.Communication
{
    /// <summary>
    /// Each member needs its own lookup in the endpoint service.
    /// </summary>
    public enum KnownEndpoint
    {
        EventServer,
        // The access-control (Secure Entry) authorization and the device discovery over HTTP are
        // both served by the event server's plug-in, so they are found where the event server is.
        Mendel,
        Http
        // See https://developer.milestonesys.com/s/question/0D50R00008teovBSAQ/how-to-obtain-fqid-of-eventserver-from-mip-sdk
        // for hints on how to add more endpoints.
    }
}
