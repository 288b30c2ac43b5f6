/*
 * Requests project data as a string for an access code, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    internal interface ISiteDesignerWebRequestService
    {
        Task<string> RequestProjectDataAsync(string accessCode, CancellationToken ct = default(CancellationToken));
    }
}
