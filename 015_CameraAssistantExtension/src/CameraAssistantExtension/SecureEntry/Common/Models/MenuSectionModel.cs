/*
 * Immutable menu section holding a title, an enabled flag and its menu items, all fixed at
 * construction, with the item sequence stored as given.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry.Common.Models
{
    internal class MenuSectionModel
    {
        public MenuSectionModel(string sectionTitle, IEnumerable<WebViewNavTreeViewItemModel> menuItems, bool isEnabled)
        {
            Title = sectionTitle;
            MenuItems = menuItems;
            IsEnabled = isEnabled;
        }

        public string Title { get; }
        public bool IsEnabled { get; }
        public IEnumerable<WebViewNavTreeViewItemModel> MenuItems { get; }
    }
}
