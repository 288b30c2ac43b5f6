/*
 * Flattens a TreeView or a node collection into one lazy sequence holding the nodes of every
 * depth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CameraAssistantExtension.Speaker.Legacy.SpeakerTreeView
{
    public static class SOExtension
    {
        public static IEnumerable<TreeNode> FlattenTree(this TreeView tv)
        {
            return FlattenTree(tv.Nodes);
        }


        public static IEnumerable<TreeNode> FlattenTree(this TreeNodeCollection coll)
        {
            // Lists a level's nodes before descending into them: roots A and B, with child A1
            // under A, yield A, B, A1.
            return coll.Cast<TreeNode>()
                        .Concat(coll.Cast<TreeNode>()
                                    .SelectMany(x => FlattenTree(x.Nodes)));
        }
    }
}
