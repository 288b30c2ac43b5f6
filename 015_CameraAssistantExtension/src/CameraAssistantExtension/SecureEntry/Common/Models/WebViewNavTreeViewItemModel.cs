/*
 * Tree node built from a ViewMenuItem definition, copying its title, type, view, URL and beta
 * flag. Lazy loading is turned on exactly when the definition has children. Those child
 * definitions are stored, and on the node's first expansion each becomes a child node whose parent
 * is this node.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraAssistantExtension.SecureEntry.Common.Models
{
    internal class WebViewNavTreeViewItemModel : NavTreeViewItemModel
    {
        private readonly List<ViewMenuItem> childDefinitions;
        public bool IsBeta { get; } = false;

        public WebViewNavTreeViewItemModel(ViewMenuItem menuItemIn, WebViewNavTreeViewItemModel parentIn)
            : base(parentIn, menuItemIn.Children.Any())
        {
            Title = menuItemIn.Title;
            Type = menuItemIn.Type;
            View = menuItemIn.View;
            Url = menuItemIn.Url;
            IsBeta = menuItemIn.IsBeta;
            // ToList takes a snapshot now, so later changes to the definition's child sequence do
            // not affect the children built on expansion.
            childDefinitions = menuItemIn.Children.ToList();
        }

        public string Title { get; }
        public ViewTypes Type { get; }
        public SecureEntryViews View { get; }
        public string Url { get; }

        /// <summary>
        /// The base class calls this once, on first expansion; each child created here loads its
        /// own children lazily in turn.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var childDefinition in childDefinitions)
            {
                Children.Add(new WebViewNavTreeViewItemModel(childDefinition, this));
            }
        }
    }
}
