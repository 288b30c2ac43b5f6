/*
 * Exposes a navigation model's menu sections and keeps one item selected. UpdateEnabledStates
 * walks every item of every section depth-first and clears IsSelected on all items except the
 * given one. Sections is the model's own list, not a copy.
 */
namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.NavigationMenu;

using CameraAssistantExtension.SecureEntry.Common.Models;

using System.Collections.Generic;
using System.Linq;


internal class NavigationVM
{
    public NavigationVM(NavigationRootModel model)
    {
        Sections = model.Sections;
    }

    public List<MenuSectionModel> Sections { get; }

    public void UpdateEnabledStates(NavTreeViewItemModel selectedNavTreeViewItemModel)
        => UncheckChildren(selectedNavTreeViewItemModel, Sections.SelectMany(section => section.MenuItems));

    /// <summary>
    /// Recurses into the Children of every item, selected or not, so nested items at any depth are
    /// cleared too.
    /// </summary>
    private void UncheckChildren(NavTreeViewItemModel selectedNavTreeViewItemModel, IEnumerable<NavTreeViewItemModel> navTreeViewItemChildrenToTraverse)
    {
        foreach (var navTreeViewChildItemModel in navTreeViewItemChildrenToTraverse)
        {
            if (navTreeViewChildItemModel != selectedNavTreeViewItemModel)
            {
                navTreeViewChildItemModel.IsSelected = false;
            }

            UncheckChildren(selectedNavTreeViewItemModel, navTreeViewChildItemModel.Children);
        }
    }
}
