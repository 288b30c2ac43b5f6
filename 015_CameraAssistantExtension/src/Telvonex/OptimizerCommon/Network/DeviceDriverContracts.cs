using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Capabilities tells which of the send overloads the driver supports.
    /// </summary>
    internal interface IDeviceDriver
    {
        bool LoggingEnabled { get; set; }
        int LoggingMaxResponseLength { get; set; }
        DeviceDriverCapability Capabilities { get; }
        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default);
        Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default);
        Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default);
        Task<string> SendCustomCommandAsync(string path, string query, string postData, string method, string contentType = null, CancellationToken ct = default);
    }

    /// <summary>
    /// Flags values can be combined, so test them with a bitmask.
    /// </summary>
    [Flags]
    internal enum DeviceDriverCapability
    {
        None = 0,
        ContentType = 1, // Sending a POST where we can set arb content-type
        BinaryPost = 2,  // Sending a POST with a byte[] as body.
        CustomMethod = 3 // Sending a request with a custom method, f.ex. PUT.
    }

    /// <summary>
    /// Flags can be combined. For example, ForceHttps | ValidateCertificate gives 6.
    /// </summary>
    [Flags]
    internal enum SecurityOptions
    {
        None = 0,                // Nothing
        ForceDigest = 1,         // Force Digest authentication
        ForceHttps = 2,          // Force HTTPS communication
        ValidateCertificate = 4, // Validate server side certificate
        ValidateHostname = 8     // Validate server side hostname
    }
}
