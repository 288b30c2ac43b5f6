/*
 * Contract for reading and writing per-device report settings and the report save folder.
 */
using VideoOS.Platform;

namespace Telvonex.Reporting.Reports
{
    public interface IReportWizardSettingsStore
    {
        ReportDeviceSettings GetDeviceSettings(FQID fqid);

        string GetReportSaveDirectoryPath();

        void SetDeviceSettings(FQID fqid, ReportDeviceSettings settings);

        void SetReportSaveDirectoryPath(string path);
    }
}
