using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Osc.Api
{
    /// <summary>
    /// Sends the requests of the on-screen controls API to one device. The callers wrap their own
    /// device driver in it, so this library does not depend on theirs.
    /// </summary>
    public interface IDeviceDriver
    {
        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken));

        Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken));
    }
}
