/*
 * Navigation targets of the access control section. They run from home and devices through doors,
 * cardholders, reports and import/export to the access management subpages. Unspecified is the
 * default zero value.
 */
namespace CameraAssistantExtension.SecureEntry.Common
{
    internal enum SecureEntryViews
    {
        Unspecified,
        Home,
        Devices,
        VmsIntegration,
        DoorsAndZones,
        MultiSite,
        ActiveDirectorySettings,
        CardFormatsAndPIN,
        EncryptedCommunication,
        IdentificationProfiles,
        CardholderManagement,
        Reports,
        ImportExport,
        AccessManagementSettings,
        AccessManagementGeneralSettings,
        AccessManagementCustomCardholderFields,
        AccessManagementFacilityCode,
        AccessManagementEmailTemplates,
        AccessManagementBadgeTemplates
    }
}
