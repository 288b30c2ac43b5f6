/*
 * Defines a fixed set of menu entries and assembles them into two navigation shapes. Each entry
 * pairs a localized title with a view kind, an optional relative web path and a view identifier.
 * GetAdminNavigationStructure checks two permissions and returns a root with an access-management
 * section and a system-configuration section, each enabled by its own permission.
 * GetSmartClientMenuItems returns a flat list with cardholder management preselected. Both first
 * call PopulateAccessManagementSettingsRoot, which attaches the five settings entries to the
 * settings folder entry only once, guarded by a static flag. The entries are static and shared, so
 * every model returned wraps the same ViewMenuItem instances.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.OptimizerCommon.RoleSettings.SecureEntry;
using CameraAssistantExtension.SecureEntry.Common.Models;

namespace CameraAssistantExtension.SecureEntry.Common
{
    using Properties = CameraAssistantExtension.Properties.Resources;

    internal static class MenuItemDefinitions
    {
        /// <summary>
        /// Relative routes under the server's web applications, marked non-localizable because they
        /// are paths, not display text.
        /// </summary>
        [Localizable(false)]
        private const string PathDoorConfig = "/webapp/hwconf2/#/doorconfig";
        [Localizable(false)]
        private const string PathIdentificationProfiles = "/webapp2/identification-profiles/#/";
        [Localizable(false)]
        private const string PathCardFormats = "/webapp/hwconf/doorconfig/#/cardformats";
        [Localizable(false)]
        private const string PathEncryptedCommunication = "/webapp2/encrypted-communication/#";
        [Localizable(false)]
        private const string PathMultiSite = "/webapp/hwconf2/#/multisite";
        [Localizable(false)]
        private const string PathActiveDirectory = "/webapp/active-directory-settings";

        /// <summary>
        /// These three share one web-app base and differ only in the route after the '#'.
        /// </summary>
        [Localizable(false)]
        private const string PathCardholderManagement = "/webapp2/access-management/#";
        [Localizable(false)]
        private const string PathReports = "/webapp2/access-management/#/reports";
        [Localizable(false)]
        private const string PathImportExport = "/webapp2/access-management/#/importExport";

        /// <summary>
        /// Settings sub-pages; the general-settings path is also given to the settings folder entry
        /// further down.
        /// </summary>
        [Localizable(false)]
        private const string PathAccessManagementGeneralSettings = "/webapp2/access-management/#/settings/generalSettings";
        [Localizable(false)]
        private const string PathAccessManagementCustomCardholderFields = "/webapp2/access-management/#/settings/cardholderCustomFields";
        [Localizable(false)]
        private const string PathAccessManagementFacilityCode = "/webapp2/access-management/#/settings/facilityCode";
        [Localizable(false)]
        private const string PathAccessManagementEmailTemplates = "/webapp2/access-management/#/settings/emailTemplates";
        [Localizable(false)]
        private const string PathAccessManagementBadgeTemplates = "/webapp2/access-management/#/settings/badgeTemplates";

        /// <summary>
        /// Static, so it lasts for the process: once true, the shared folder entry already holds
        /// its five children, and adding them again would list each settings page twice.
        /// </summary>
        private static bool accessManagementSettingsPopulated;

        /// <summary>
        /// Native entries carry a null path; web-view entries carry one of the route constants
        /// above.
        /// </summary>
        private static readonly ViewMenuItem Devices = new ViewMenuItem(Properties.SecureEntryNodeDeviceManagement, ViewTypes.Native, null, SecureEntryViews.Devices);
        private static readonly ViewMenuItem DoorsAndZones = new ViewMenuItem(Properties.SecureEntryNodeDoorsAndZones, ViewTypes.WebView, PathDoorConfig, SecureEntryViews.DoorsAndZones);
        private static readonly ViewMenuItem IdentificationProfiles = new ViewMenuItem(Properties.SecureEntryNodeIdentificationProfiles, ViewTypes.WebView, PathIdentificationProfiles, SecureEntryViews.IdentificationProfiles);
        private static readonly ViewMenuItem CardFormatsAndPIN = new ViewMenuItem(Properties.SecureEntryNodeCardFormatsAndPIN, ViewTypes.WebView, PathCardFormats, SecureEntryViews.CardFormatsAndPIN);
        private static readonly ViewMenuItem EncryptedCommunication = new ViewMenuItem(Properties.SecureEntryNodeEncryptedCommunication, ViewTypes.WebView, PathEncryptedCommunication, SecureEntryViews.EncryptedCommunication);
        private static readonly ViewMenuItem MultiSite = new ViewMenuItem(Properties.SecureEntryNodeMultiServer, ViewTypes.WebView, PathMultiSite, SecureEntryViews.MultiSite);
        private static readonly ViewMenuItem ActiveDirectorySettings = new ViewMenuItem(Properties.SecureEntryMenuAdSettings, ViewTypes.WebView, PathActiveDirectory, SecureEntryViews.ActiveDirectorySettings);

        private static readonly ViewMenuItem CardholderManagement = new ViewMenuItem(Properties.SecureEntryNodeCardholderManagement, ViewTypes.WebView, PathCardholderManagement, SecureEntryViews.CardholderManagement);
        private static readonly ViewMenuItem Reports = new ViewMenuItem(Properties.SecureEntryNodeReports, ViewTypes.WebView, PathReports, SecureEntryViews.Reports);
        private static readonly ViewMenuItem ImportExport = new ViewMenuItem(Properties.SecureEntryNodeImportExport, ViewTypes.WebView, PathImportExport, SecureEntryViews.ImportExport);

        /// <summary>
        /// Marked as a Folder and given the same path and view id as its first child, general
        /// settings; its Children list starts empty and is filled by
        /// PopulateAccessManagementSettingsRoot.
        /// </summary>
        private static readonly ViewMenuItem AccessManagementSettingsFolder = new ViewMenuItem(Properties.SecureEntryNodeSettingsRoot, ViewTypes.Folder, PathAccessManagementGeneralSettings, SecureEntryViews.AccessManagementSettings);
        private static readonly ViewMenuItem AccessManagementGeneralSettings = new ViewMenuItem(Properties.SecureEntryNodeGeneralSettings, ViewTypes.WebView, PathAccessManagementGeneralSettings, SecureEntryViews.AccessManagementSettings);
        private static readonly ViewMenuItem AccessManagementCustomCardholderFields = new ViewMenuItem(Properties.SecureEntryNodeSettingsCustomCardholderFields, ViewTypes.WebView, PathAccessManagementCustomCardholderFields, SecureEntryViews.AccessManagementCustomCardholderFields);
        private static readonly ViewMenuItem AccessManagementFacilityCode = new ViewMenuItem(Properties.SecureEntryNodeSettingsFacilityCode, ViewTypes.WebView, PathAccessManagementFacilityCode, SecureEntryViews.AccessManagementFacilityCode);
        private static readonly ViewMenuItem AccessManagementEmailTemplates = new ViewMenuItem(Properties.SecureEntryNodeSettingsEmailTemplates, ViewTypes.WebView, PathAccessManagementEmailTemplates, SecureEntryViews.AccessManagementEmailTemplates);
        /// <summary>
        /// The trailing true makes badge templates the only entry flagged as beta.
        /// </summary>
        private static readonly ViewMenuItem AccessManagementBadgeTemplates = new ViewMenuItem(Properties.SecureEntryNodeSettingsBadgeTemplates, ViewTypes.WebView, PathAccessManagementBadgeTemplates, SecureEntryViews.AccessManagementBadgeTemplates, true);

        private static readonly ViewMenuItem VmsIntegration = new ViewMenuItem(Properties.SecureEntryNodeVmsIntegration, ViewTypes.Native, null, SecureEntryViews.VmsIntegration);

        /// <summary>
        /// A new permission manager is created on every call, so each build reflects the grants at
        /// that moment rather than a cached answer.
        /// </summary>
        public static NavigationRootModel GetAdminNavigationStructure()
        {
            var accessManagementPermissionItemManager = new SecureEntryPermissionItemManager();
            // Config read-write access enables the system-configuration section, and cardholder
            // read-write access enables the access-management section; a user may hold one without
            // the other.
            var isSystemConfigurationEnabled = accessManagementPermissionItemManager.IsGranted(SecureEntryPermissionItemManager.ConfigRWPermissionItemId, null);
            var isAccessManagementEnabled = accessManagementPermissionItemManager.IsGranted(SecureEntryPermissionItemManager.CardholdersRWPermissionItemId, null);
            var vmsIntegrationModel = new MenuSectionModel(
                null,
                new List<WebViewNavTreeViewItemModel>
                {
                    new WebViewNavTreeViewItemModel(VmsIntegration, null),
                },
                isSystemConfigurationEnabled);

            // Section titles are upper-cased with the invariant culture so the result does not
            // depend on the casing rules of the current UI culture.
            var systemConfigurationModel = new MenuSectionModel(
                Properties.SecureEntryMenuSectionConfiguration.ToUpperInvariant(),
                new List<WebViewNavTreeViewItemModel>
                {
                    new WebViewNavTreeViewItemModel(Devices, null),
                    new WebViewNavTreeViewItemModel(DoorsAndZones, null),
                    new WebViewNavTreeViewItemModel(CardFormatsAndPIN, null),
                    new WebViewNavTreeViewItemModel(IdentificationProfiles, null),
                    new WebViewNavTreeViewItemModel(EncryptedCommunication, null),
                    new WebViewNavTreeViewItemModel(MultiSite, null),
                },
                isSystemConfigurationEnabled);

            // Must run before the access-management section is built so the settings folder
            // already has its children when the tree is shown.
            PopulateAccessManagementSettingsRoot();

            var accessManagementModel = new MenuSectionModel(
                Properties.SecureEntryMenuSectionAccessManagement.ToUpperInvariant(),
                new List<WebViewNavTreeViewItemModel>
                {
                    new WebViewNavTreeViewItemModel(CardholderManagement, null),
                    new WebViewNavTreeViewItemModel(Reports, null),
                    new WebViewNavTreeViewItemModel(ImportExport, null),
                    new WebViewNavTreeViewItemModel(AccessManagementSettingsFolder, null),
                },
                isAccessManagementEnabled);

            // Section order is fixed: access management first, then system configuration.
            var tree = new NavigationRootModel();
            tree.Sections.AddRange(new List<MenuSectionModel>
            {
                accessManagementModel,
                systemConfigurationModel,
            });

            return tree;
        }

        /// <summary>
        /// Flat list for the Smart Client: cardholder management starts selected, and the settings
        /// pages are listed directly instead of under the folder.
        /// </summary>
        public static IEnumerable<WebViewNavTreeViewItemModel> GetSmartClientMenuItems()
        {
            // This list does not contain the folder, but filling it here means the shared entries
            // end up in the same state whichever builder runs first.
            PopulateAccessManagementSettingsRoot();

            return new List<WebViewNavTreeViewItemModel>
            {
                new WebViewNavTreeViewItemModel(CardholderManagement, null) { IsSelected = true },
                new WebViewNavTreeViewItemModel(AccessManagementGeneralSettings, null),
                new WebViewNavTreeViewItemModel(AccessManagementCustomCardholderFields, null),
                new WebViewNavTreeViewItemModel(AccessManagementFacilityCode, null),
                new WebViewNavTreeViewItemModel(AccessManagementEmailTemplates, null),
                new WebViewNavTreeViewItemModel(AccessManagementBadgeTemplates, null),
            };
        }

        /// <summary>
        /// Idempotent: the first call appends the five settings entries, and later calls return at
        /// once. For example, building the admin tree and then the Smart Client list leaves the
        /// folder with 5 children, not 10.
        /// </summary>
        private static void PopulateAccessManagementSettingsRoot()
        {
            if (accessManagementSettingsPopulated)
            {
                return;
            }

            AccessManagementSettingsFolder.Children.AddRange(new List<ViewMenuItem>
            {
                AccessManagementGeneralSettings,
                AccessManagementCustomCardholderFields,
                AccessManagementFacilityCode,
                AccessManagementEmailTemplates,
                AccessManagementBadgeTemplates,
            });

            accessManagementSettingsPopulated = true;
        }
    }
}
