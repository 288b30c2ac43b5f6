using System;

namespace Telvonex.DeviceDiscovery.Bonjour
{
    /// <summary>
    /// The device APIs a discovered device answers: Device is the parameter API
    /// (telvonex-cgi/param.cgi), BasicDevice the API discovery (telvonex-cgi/apidiscovery.cgi).
    /// </summary>
    [Flags]
    public enum VapixApiType
    {
        None = 0,
        Device = 1,
        BasicDevice = 2
    }
}
