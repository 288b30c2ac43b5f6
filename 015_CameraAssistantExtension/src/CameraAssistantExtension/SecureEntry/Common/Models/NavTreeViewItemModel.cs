/*
 * Base node of a navigation tree with lazy child loading and upward highlighting. A node created
 * for lazy loading holds one shared placeholder child. The first time IsExpanded is set, the
 * placeholder is removed and LoadChildren adds the real children. Setting IsSelected or
 * IsHighlighted on a node recomputes its parent's IsHighlighted, which runs the parent's own
 * setter, so the change climbs toward the root.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CameraAssistantExtension.SecureEntry.Common.Models
{
    internal class NavTreeViewItemModel : ObservableObject
    {
        /// <summary>
        /// A single placeholder shared by every node; ContainsDummy detects it by reference.
        /// </summary>
        private static readonly NavTreeViewItemModel Dummy = new NavTreeViewItemModel();

        private bool isSelected;
        private bool isExpanded;
        private bool isHighlighted;

        public ObservableCollection<NavTreeViewItemModel> Children { get; } = new ObservableCollection<NavTreeViewItemModel>();

        protected NavTreeViewItemModel(NavTreeViewItemModel parentIn, bool lazyLoading)
        {
            Parent = parentIn;

            if (lazyLoading)
            {
                Children.Add(Dummy);
            }
        }

        private NavTreeViewItemModel() { }

        public NavTreeViewItemModel Parent { get; }

        /// <summary>
        /// True only while the placeholder is the sole child, which is never the case after
        /// LoadChildren has run.
        /// </summary>
        public bool ContainsDummy => Children.Count == 1 && Children.First() == Dummy;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                SetProperty(ref isSelected, value);

                if (Parent != null)
                {
                    // The parent is highlighted while any of its children is selected; for
                    // example, deselecting the last selected child clears it.
                    Parent.IsHighlighted = Parent.Children.Any(c => c.IsSelected);
                }
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                SetProperty(ref isExpanded, value);
                
                // Runs on any assignment, so setting IsExpanded to false on an unloaded node also
                // loads its children.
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
            set
            {
                SetProperty(ref isHighlighted, value);

                if (Parent != null)
                {
                    // Ancestors above the direct parent take their state from whether any child is
                    // highlighted, which carries a selection deep in the tree up to every
                    // ancestor.
                    Parent.IsHighlighted = Parent.Children.Any(c => c.IsHighlighted);
                }
            }
        }

        protected virtual void LoadChildren()
        { }
    }
}
