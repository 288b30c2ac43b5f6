/*
 * Contract for application updates per hardware: decide whether and which release applies to an
 * installed version, and download its binary or release notes. It also refreshes the list from an
 * install state and keeps forgotten releases, which IsUpdateAvailable can hide.
 */
using System.Threading.Tasks;


namespace CameraAssistantExtension.DeviceBrowser.AcapStore
{
    internal interface IAcapUpdateHandler
    {
        bool IsUpdateAvailable(AcapVersion version, HardwareInfo hardware, bool hideForgotten);
        AcapRelease GetAcapUpdate(AcapVersion acapVersion, HardwareInfo hardware);
        Task<byte[]> DownloadAcapBinaryAsync(AcapRelease acapRelease);
        Task<string> DownloadAcapRelNotesAsync(AcapRelease acapRelease);
        Task UpdateAcapListAsync(AcapInstallState installState);
        void AddForgottenVersion(AcapRelease acapRelease);
        void RemoveForgottenVersion(AcapRelease acapRelease);

    }
}
