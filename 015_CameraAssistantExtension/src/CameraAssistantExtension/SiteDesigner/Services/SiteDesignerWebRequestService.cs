/*
 * Downloads a project's design data as text by access code, requesting JSON. The service address
 * comes from an environment variable when it is set, otherwise from a built-in default.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CameraAssistantExtension.SiteDesigner.Services
{
    [Localizable(false)]
    internal class SiteDesignerWebRequestService : ISiteDesignerWebRequestService
    {
        /// <summary>
        /// The design server's address; the setting TELVONEX_SITE_DESIGNER_URL points it elsewhere
        /// (the design server stand-in).
        /// </summary>
        private static string Url => Environment.GetEnvironmentVariable("TELVONEX_SITE_DESIGNER_URL") ?? "https://project-planner.example/external-api/project/settings/v1?token=";

        public async Task<string> RequestProjectDataAsync(string accessCode, CancellationToken ct = default)
        {
            WebClient downloader = new WebClient();
            downloader.Headers.Add("Accept", "Application/JSON");
            downloader.Headers.Add("User-Agent: Milestone/Optimizer");
            // The token's registration cancels the pending download and is released when the block
            // exits, so cancelling after completion has no effect.
            using (ct.Register(() => downloader.CancelAsync()))
            {
                // The access code is appended as is to the address, which ends with the token
                // query parameter, and the reply bytes are decoded as UTF-8.
                byte[] answer = await downloader.DownloadDataTaskAsync(Url + accessCode);
                return Encoding.UTF8.GetString(answer);
            }
        }
    }
}
