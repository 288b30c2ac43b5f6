/*
 * Carries an AcapInstallState, set once in the constructor and read-only afterwards, to event
 * handlers.
 */
namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    class NewAcapInstallStateEventArgs
    {
        public NewAcapInstallStateEventArgs(AcapInstallState acapInstallState)
        {
            this.AcapInstallState = acapInstallState;
        }

        public AcapInstallState AcapInstallState { get; private set; }
    }
}
