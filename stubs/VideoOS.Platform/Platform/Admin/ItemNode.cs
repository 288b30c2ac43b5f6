// Stand-in for the VMS SDK (VideoOS.*): a node of the Management Client's tree that a plug-in registers
// (kind, names, icons, its ItemManager, child nodes, security actions). See the README.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Admin
{
    /// <summary>
    /// Holds a Management Client tree node's settings; the short constructor passes nulls and the
    /// default placement to the full one, which turns null child-node, security-action and
    /// menu-command lists into empty ones.
    /// </summary>
    public class ItemNode
    {
        public ItemNode(Guid kind, Guid parentKind, string nodeName, Image nodeImage, string nodesName, Image nodesImage,
            Category category, bool includeInExport, ItemsAllowed itemsAllowed, ItemManager itemManager)
            : this(kind, parentKind, nodeName, nodeImage, nodesName, nodesImage, category, includeInExport, itemsAllowed, itemManager,
                null, null, null, null, PlacementHint.Default)
        {
        }

        public ItemNode(Guid kind, Guid parentKind, string nodeName, Image nodeImage, string nodesName, Image nodesImage,
            Category category, bool includeInExport, ItemsAllowed itemsAllowed, ItemManager itemManager,
            List<ItemNode> childNodes, List<SecurityAction> securityActions, List<string> contextMenuCommands, string helpText,
            PlacementHint placementHint)
        {
            ItemKind = kind;
            ParentKind = parentKind;
            NodeName = nodeName;
            NodeImage = nodeImage;
            NodesName = nodesName;
            NodesImage = nodesImage;
            Category = category;
            IncludeInExport = includeInExport;
            ItemsAllowed = itemsAllowed;
            ItemManager = itemManager;
            ChildNodes = childNodes ?? new List<ItemNode>();
            SecurityActions = securityActions ?? new List<SecurityAction>();
            ContextMenuCommands = contextMenuCommands ?? new List<string>();
            HelpText = helpText;
            PlacementHint = placementHint;
        }

        public Guid ItemKind { get; }
        public Guid ParentKind { get; }
        public string NodeName { get; }
        public Image NodeImage { get; }
        public string NodesName { get; }
        public Image NodesImage { get; }
        public Category Category { get; }
        public bool IncludeInExport { get; }
        public ItemsAllowed ItemsAllowed { get; }
        public ItemManager ItemManager { get; }
        public List<ItemNode> ChildNodes { get; }
        public List<SecurityAction> SecurityActions { get; }
        public List<string> ContextMenuCommands { get; }
        public string HelpText { get; }
        public PlacementHint PlacementHint { get; }
    }
}
