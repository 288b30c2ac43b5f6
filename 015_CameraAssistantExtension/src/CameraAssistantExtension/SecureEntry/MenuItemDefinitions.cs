/*
 * Builds the fixed navigation menu of the Secure Entry page. Each static ViewMenuItem pairs a
 * display title with a view kind, a relative web path (null for native views) and the
 * SecureEntryViews value that picks its icon and native view. GetAllMenuItems wraps them in tree
 * nodes in menu order, with Home first, expanded and selected.
 */
using System.Collections.Generic;
using CameraAssistantExtension.SecureEntry.ViewModels;

namespace CameraAssistantExtension.SecureEntry
{
    class MenuItemDefinitions
    {
        /// <summary>
        /// Web-view entries carry the path that WebViewVM appends to the connection address when
        /// the item is selected.
        /// </summary>
        static readonly IMenuItem DoorsAndZones = new ViewMenuItem("Doors and zones", ViewTypes.WebView, "/webapp/hwconf2/#/doorconfig", SecureEntryViews.DoorsAndZones);
        static readonly IMenuItem IdentificationProfiles = new ViewMenuItem("Identification profiles", ViewTypes.WebView, "/webapp/hwconf/doorconfig/#/identificationprofiles", SecureEntryViews.IdentificationProfiles);
        static readonly IMenuItem CardFormatsAndPIN = new ViewMenuItem("Card formats and PIN", ViewTypes.WebView, "/webapp/hwconf/doorconfig/#/cardformats", SecureEntryViews.CardFormatsAndPIN);
        static readonly IMenuItem EncryptedCommunication = new ViewMenuItem("Encrypted communication", ViewTypes.WebView, "/webapp/hwconf/doorconfig/#/encryptedcommunication", SecureEntryViews.EncryptedCommunication);
        static readonly IMenuItem MultiSite = new ViewMenuItem("Multi server", ViewTypes.WebView, "/webapp/hwconf2/#/multisite", SecureEntryViews.MultiSite);
        static readonly IMenuItem ActiveDirectorySettings = new ViewMenuItem("Active directory settings", ViewTypes.WebView, "/webapp/active-directory-settings", SecureEntryViews.ActiveDirectorySettings);
        static readonly IMenuItem AccessManagement = new ViewMenuItem("Access management", ViewTypes.WebView, "/webapp/accessmanagement", SecureEntryViews.AccessManagement);
        /// <summary>
        /// Native entries have no URL, so SecureEntryUserControlVM picks their view model from the
        /// View value instead.
        /// </summary>
        static readonly IMenuItem Home = new ViewMenuItem("Home", ViewTypes.Native, null, SecureEntryViews.Home);
        static readonly IMenuItem AddDoorControllers = new ViewMenuItem("Door controllers", ViewTypes.Native, null, SecureEntryViews.AddDoorControllers);
        static readonly IMenuItem VmsIntegration = new ViewMenuItem("VMS integration", ViewTypes.Native, null, SecureEntryViews.VmsIntegration);

        public static IEnumerable<NavTreeViewItemModel> GetAllMenuItems()
        {
            // Giving Home a child before its node is built makes that node start with the
            // lazy-loading placeholder. Setting IsExpanded = true below then swaps the placeholder
            // for a real child node. That child is native with View Unspecified, so selecting it
            // sets no view.
            Home.Children.Add(new ViewMenuItem("home child", ViewTypes.Native, null, SecureEntryViews.Unspecified));
            // Top-level nodes get no parent, so selecting them highlights nothing above them. The
            // initializer sets IsExpanded before IsSelected, so Home's child is loaded by the time
            // Home is marked selected.
            var items = new List<WebViewNavTreeViewItemModel>
            {
                new WebViewNavTreeViewItemModel(Home, null) { IsExpanded = true, IsSelected = true },
                new WebViewNavTreeViewItemModel(AddDoorControllers, null),
                new WebViewNavTreeViewItemModel(DoorsAndZones, null),
                new WebViewNavTreeViewItemModel(IdentificationProfiles, null),
                new WebViewNavTreeViewItemModel(CardFormatsAndPIN, null),
                new WebViewNavTreeViewItemModel(EncryptedCommunication, null),
                new WebViewNavTreeViewItemModel(MultiSite, null),
                new WebViewNavTreeViewItemModel(ActiveDirectorySettings, null),
                new WebViewNavTreeViewItemModel(AccessManagement, null),
                new WebViewNavTreeViewItemModel(VmsIntegration, null)
            };

            return items;
        }
    }
}
