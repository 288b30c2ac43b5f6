/*
 * Menu tree node backed by an IMenuItem. It exposes the item's title, view kind, view and URL, and
 * builds child nodes from the item's children when first expanded.
 */
using System;
using System.Linq;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class WebViewNavTreeViewItemModel : NavTreeViewItemModel
    {
        readonly IMenuItem menuItem;

        public string Title => menuItem.Title;

        public ViewTypes Type => menuItem.Type;

        public SecureEntryViews View => menuItem.View;

        public string Url => menuItem.Url;

        /// <summary>
        /// Lazy loading is on exactly when the item has children.
        /// </summary>
        public WebViewNavTreeViewItemModel(IMenuItem menuItemIn, WebViewNavTreeViewItemModel parentIn) : base(parentIn, menuItemIn.Children.Any())
        {
            menuItem = menuItemIn;
        }

        protected override void LoadChildren()
        {
            // Each child node gets this node as its parent, so selection highlighting reaches this
            // node.
            foreach (IMenuItem child in menuItem.Children)
                Children.Add(new WebViewNavTreeViewItemModel(child, this));
        }
    }
}
