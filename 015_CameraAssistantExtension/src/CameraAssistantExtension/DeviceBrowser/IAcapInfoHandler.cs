/*
 * Contract to replace and read back the list of application install states.
 */
using System.Collections.Generic;
using static CameraAssistantExtension.DeviceBrowser.AcapInstallState;

namespace CameraAssistantExtension.DeviceBrowser
{
    public interface IAcapInfoHandler
    {
        void SetAcapInstallStates(IList<AcapInstallState> acapInstallStateList);
        IList<AcapInstallState> GetAcapInstallStates();
    }
}
