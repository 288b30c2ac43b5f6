/*
 * Tracks the plug-in's door licenses: how many the VMS has activated and how many have been
 * allocated, stored in one LicenseInformation. Init must run before the counts are used. It
 * subscribes to license changes and loads the reserved license, falling back to the activated
 * license or to a new manual license with a zero count, and saves that choice only in the Smart
 * Client. Each later license change replaces the stored license with a clone of the activated one
 * but keeps the allocated count. ActivatedDoorCountChanged fires only when the activated number
 * moves. Close undoes Init so it can run again.
 */
using System;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using VideoOS.Platform;
using VideoOS.Platform.License;

namespace CameraAssistantExtension.SecureEntry.Services.License
{
    [Localizable(false)]
    internal class DoorLicenseHandler : IDoorLicenseHandler
    {
        private static readonly Guid DoorLicensePluginId = Definitions.CameraAssistantPluginId;
        private const string LicenseType = "TELVONEX-SecureEntryDoorLicense";
        private const string LicenseName = "TELVONEX Secure Entry for XProtect door";

        /// <summary>
        /// Created on first read of Instance and then reused for the life of the process.
        /// </summary>
        private static IDoorLicenseHandler instance;

        private IVmsLicenseManager vmsLicenseManager;
        private LicenseInformation currentLicense;

        private bool isInitialized;

        private DoorLicenseHandler()
        {
            // Class is a singleton
        }

        public event EventHandler ActivatedDoorCountChanged;

        public static IDoorLicenseHandler Instance
        {
            get { return instance ?? (instance = new DoorLicenseHandler()); }
        }

        public int ActivatedDoorCount { get; private set; }

        /// <summary>
        /// Throws before Init and after Close; setting it writes the count into the stored license,
        /// which LicenseRequest then returns.
        /// </summary>
        public int AllocatedDoorCount
        {
            get
            {
                if (!isInitialized)
                {
                    throw new InvalidOperationException("Not initialized");
                }

                return currentLicense.Counter;
            }

            set
            {
                if (!isInitialized)
                {
                    throw new InvalidOperationException("Not initialized");
                }

                currentLicense.Counter = value;

                // Saved at once where the VMS lets a plug-in save it (the Smart Client); elsewhere the count reaches
                // the VMS through the plug-in's licence request.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    vmsLicenseManager.SaveReservedLicenseInformation(currentLicense);
                }

                Log.Debug($"Allocated door count updated to {currentLicense.Counter}");
            }
        }

        /// <summary>
        /// Empty before Init and after Close; otherwise it holds just the current license.
        /// </summary>
        public System.Collections.ObjectModel.Collection<LicenseInformation> LicenseRequest
        {
            get
            {
                var licenseInformationCollection = new System.Collections.ObjectModel.Collection<LicenseInformation>();

                if (currentLicense != null)
                {
                    licenseInformationCollection.Add(currentLicense);
                }

                return licenseInformationCollection;
            }
        }

        public void Init(IVmsLicenseManager vmsLicenseManager)
        {
            // Later calls are ignored until Close resets the flag.
            if (isInitialized)
            {
                return;
            }

            this.vmsLicenseManager = vmsLicenseManager;

            this.vmsLicenseManager.LicenseChanged += VmsLicenseManager_OnLicenseChanged;

            LicenseResponse activeLicense = this.vmsLicenseManager.GetActivatedLicense(
                DoorLicensePluginId,
                LicenseType);

            currentLicense = this.vmsLicenseManager.GetReservedLicenseInformation(
                DoorLicensePluginId,
                LicenseType);

            // The reserved license wins when one exists, and the activated license comes next.
            // With neither present, a new license with a zero count and the maximum expiry date is
            // created.
            if (currentLicense == null)
            {
                if (activeLicense != null)
                {
                    currentLicense = activeLicense;
                }
                else
                {
                    currentLicense = new LicenseInformation
                    {
                        PluginId = DoorLicensePluginId,
                        Counter = 0,
                        LicenseType = LicenseType,
                        Name = LicenseName,
                        TrialMode = false,
                        CounterMethod = LicenseInformation.CounterMethodEnum.Manual,
                        Expire = DateTime.MaxValue
                    };

                    Log.Debug("License information for Secure Entry created in system");
                }

                // Saved only in the Smart Client, because
                // XProtectLicenseManager.SaveReservedLicenseInformation throws in any other
                // environment.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    this.vmsLicenseManager.SaveReservedLicenseInformation(currentLicense);
                }
            }

            // Zero when no activated license was returned.
            ActivatedDoorCount = activeLicense?.Activated ?? 0;

            isInitialized = true;

            Log.Debug($"Door license handler initialized. Activated: {ActivatedDoorCount}, Allocated: {currentLicense.Counter}");
        }

        public void Close()
        {
            if (!isInitialized)
            {
                return;
            }

            // Removing the last handler also unregisters the platform message receiver in
            // XProtectLicenseManager.
            vmsLicenseManager.LicenseChanged -= VmsLicenseManager_OnLicenseChanged;

            currentLicense = null;
            ActivatedDoorCount = 0;

            vmsLicenseManager = null;

            isInitialized = false;
        }

        /// <summary>
        /// A notification with no activated license leaves all state unchanged. For example, with 5
        /// allocated and the activated count moving from 3 to 4, the stored license becomes a clone
        /// with Counter 5 and the event fires. If the activated count stays at 3, the license is
        /// still replaced but no event fires.
        /// </summary>
        private void VmsLicenseManager_OnLicenseChanged(object sender, EventArgs e)
        {
            LicenseResponse activeLicense = vmsLicenseManager.GetActivatedLicense(
                DoorLicensePluginId,
                LicenseType);

            if (activeLicense != null)
            {
                int previousActivatedDoorCount = ActivatedDoorCount;
                ActivatedDoorCount = activeLicense.Activated;

                int allocatedCount = currentLicense.Counter;
                currentLicense = activeLicense.Clone();

                // Keep stored allocation count if it exists
                currentLicense.Counter = allocatedCount;

                // If license is activated in the Smart Client store these allocations (which can only be done via the Smart Client)
                if (VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType == VideoOS.Platform.EnvironmentType.SmartClient)
                {
                    vmsLicenseManager.SaveReservedLicenseInformation(currentLicense);
                }

                if (previousActivatedDoorCount != ActivatedDoorCount)
                {
                    Log.Debug($"New activated door count: {ActivatedDoorCount} ({previousActivatedDoorCount})");
                    ActivatedDoorCountChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
