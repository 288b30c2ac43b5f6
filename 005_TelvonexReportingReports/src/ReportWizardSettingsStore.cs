/*
 * Persists the report wizard settings through the inherited object store, with one
 * ReportWizardSettings instance holding every device entry and the save path. Each public method
 * calls Load and reads or changes one part; each setter then calls Save with the whole object, so
 * one setter call writes all stored settings. Devices are keyed by the string form of the FQID's
 * ObjectId.
 */
using System;
using System.ComponentModel;

using Telvonex.OptimizerCommon.Persistence;

using VideoOS.Platform;

namespace Telvonex.Reporting.Reports
{
    [Localizable(false)]
    public class ReportWizardSettingsStore : MilestoneObjectStoreService<ReportWizardSettings>,
                                             IReportWizardSettingsStore
    {
        public ReportWizardSettingsStore()
            : base(new Guid("95889AE6-CB00-4D0E-92F2-41567D6D0740"), true, "ReportWizardSettings")
        {
            DebugLogging = false;
        }

        public ReportDeviceSettings GetDeviceSettings(FQID fqid)
        {
            ReportWizardSettings settings = Load();
            string deviceId = GetDeviceId(fqid);
            if (settings.DeviceSettings.ContainsKey(deviceId))
            {
                return settings.DeviceSettings[deviceId];
            }

            // An unknown device yields fresh defaults (100 ms step, 0 ms offset), which are not
            // stored until SetDeviceSettings is called.
            return new ReportDeviceSettings();
        }

        public void SetDeviceSettings(FQID fqid, ReportDeviceSettings settings)
        {
            ReportWizardSettings wizardSettings = Load();
            string deviceId = GetDeviceId(fqid);

            // Indexer assignment adds a new key or replaces an existing entry, so repeated calls
            // for one device keep only the last settings.
            wizardSettings.DeviceSettings[deviceId] = settings;

            Save(wizardSettings);
        }

        public string GetReportSaveDirectoryPath()
        {
            ReportWizardSettings settings = Load();
            // A null path becomes an empty string, so callers never receive null.
            if (string.IsNullOrEmpty(settings.ReportSaveDirectoryPath))
            {
                return String.Empty;
            }

            return settings.ReportSaveDirectoryPath;
        }

        public void SetReportSaveDirectoryPath(string path)
        {
            ReportWizardSettings settings = Load();
            settings.ReportSaveDirectoryPath = path;

            Save(settings);
        }

        /// <summary>
        /// Only ObjectId is used, so FQIDs that differ in other parts share one entry.
        /// </summary>
        private string GetDeviceId(FQID fqid)
        {
            return fqid.ObjectId.ToString();
        }
    }
}
