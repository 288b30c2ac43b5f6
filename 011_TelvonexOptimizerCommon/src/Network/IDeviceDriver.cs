using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    ///     Small interface for communication with remote devices and/or remote services.
    ///     This interface is intended for replacing the built-in <see cref="BasicWebRequestClient"/>
    ///     used in <see cref="DeviceCommandDriver"/>.
    /// </summary>
    public interface IDeviceDriver
    {
        /// <summary>
        ///     Enable logging or not
        /// </summary>
        bool LoggingEnabled { get; set; }
        /// <summary>
        ///     Set to how many characters to consider as max length when logging a
        ///     call.
        /// </summary>
        int LoggingMaxResponseLength { get; set; }
        /// <summary>
        ///     Indicates driver capabilities, not all captibilities are supported
        ///     by all drivers. See <see cref="DeviceDriverCapability"/>.
        /// </summary>
        DeviceDriverCapability Capabilities { get; }

        /// <summary>
        /// Sends a GET request to path with the given query string and returns the response body as
        /// text.
        /// </summary>
        Task<string> SendGetCommandAsync(
            string path,
            string query,
            CancellationToken ct = default);
        /// <summary>
        /// Sends a POST request whose body is text; this overload takes no query string and no
        /// content type.
        /// </summary>
        Task<string> SendPostCommandAsync(
            string path,
            string postData,
            CancellationToken ct = default);
        /// <summary>
        /// Sends a POST request with a binary body. Callers should check Capabilities for
        /// BinaryPost and ContentType first, since not every driver supports them. A null
        /// contentType leaves the choice to the driver.
        /// </summary>
        Task<string> SendPostCommandAsync(
            string path,
            string query,
            byte[] postData,
            string contentType = null,
            CancellationToken ct = default);
        /// <summary>
        /// Sends a request with any HTTP method, named by the method text. Check the CustomMethod
        /// capability before calling; because CustomMethod is 3, that check needs both flag bits.
        /// </summary>
        Task<string> SendCustomCommandAsync(
            string path,
            string query,
            string postData,
            string method,
            string contentType = null,
            CancellationToken ct = default);
    }
}
