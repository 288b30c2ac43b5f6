/*
 * Logs a user in, exposes their email and an access token, and releases resources.
 */
using System.Threading.Tasks;

namespace CameraAssistantExtension.SystemOverview.SiteController.Services
{
    internal interface ISolmeBexLoginService
    {
        string UserEmail { get; }
        Task<string> GetTokenAsync();

        Task<bool> LoginAsync();

        void Dispose();
    }
}
