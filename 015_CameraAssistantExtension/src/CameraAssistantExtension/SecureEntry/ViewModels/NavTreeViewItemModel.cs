/*
 * Base tree-node view model with parent links, selection highlighting that climbs to ancestors,
 * and lazy child loading. Lazy loading works through a shared placeholder node.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class NavTreeViewItemModel : ObservableObject
    {
        /// <summary>
        /// A single placeholder shared by every lazily loaded node. It has no parent and no
        /// children.
        /// </summary>
        private static readonly NavTreeViewItemModel Dummy = new NavTreeViewItemModel();
        bool isSelected;
        bool isExpanded;
        bool isHighlighted;

        public NavTreeViewItemModel Parent { get; }
        public ObservableCollection<NavTreeViewItemModel> Children { get; } = new ObservableCollection<NavTreeViewItemModel>();
        /// <summary>
        /// True only while the placeholder is the sole child, so a node loads its children once.
        /// </summary>
        public bool ContainsDummy => Children.Count == 1 && Children.First() == Dummy;
        public bool IsSelected
        {
            get => isSelected;
            // Afterwards the parent is highlighted when any of its children is selected. For
            // example, selecting Home's child highlights Home, and since Home has no parent, it
            // stops there.
            set
            {
                SetProperty(ref isSelected, value);
                if (Parent != null)
                    Parent.IsHighlighted = Parent.Children.Where(c => c.IsSelected).Any();
            }
        }
        public bool IsExpanded
        {
            get => isExpanded;
            // Any set while the placeholder is present, even to false, replaces the placeholder
            // with the children from LoadChildren.
            set
            {
                SetProperty(ref isExpanded, value);
                if (ContainsDummy)
                {
                    Children.Remove(Dummy);
                    LoadChildren();
                }
            }
        }
        public bool IsHighlighted
        {
            get => isHighlighted;
            // Highlighting walks up the tree: each ancestor stays highlighted while any of its
            // children is.
            set
            {
                SetProperty(ref isHighlighted, value);
                if (Parent != null)
                    Parent.IsHighlighted = Parent.Children.Where(c => c.IsHighlighted).Any();
            }
        }

        /// <summary>
        /// With lazyLoading the node starts with the placeholder, so it has a child before its real
        /// children are built.
        /// </summary>
        protected NavTreeViewItemModel(NavTreeViewItemModel parentIn, bool lazyLoading)
        {
            Parent = parentIn;
            if (lazyLoading)
                Children.Add(Dummy);
        }

        private NavTreeViewItemModel()
        {
        }

        /// <summary>
        /// Subclasses add real children here. It runs after the placeholder has been removed.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }
    }
}
