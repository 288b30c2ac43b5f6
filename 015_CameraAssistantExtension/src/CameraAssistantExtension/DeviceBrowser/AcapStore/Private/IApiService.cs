/*
 * Store API contract: list the latest releases for given hardware, and download a release's notes
 * as text or its binary as bytes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CameraAssistantExtension.DeviceBrowser.AcapStore.Private
{

    internal interface IApiService
    {
        Task<List<AcapRelease>> GetLatestAcapReleasesAsync(HardwareInfo hardware);
        Task<string> DownloadRelNotesAsync(AcapRelease acapRelease);
        Task<byte[]> DownloadBinaryAsync(AcapRelease acapRelease);
    }
}
