// Stand-in for the VMS's Management Client: a window with the tree of the plug-ins' item nodes and their
// items (from the ItemManagers); selecting one shows its ItemManager's detail control. See the README.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.Stubs.VmsHost
{
    public class ManagementClient
    {
        private readonly LoadedPlugins plugins;
        private readonly List<ItemManager> initializedManagers = new List<ItemManager>();
        private readonly Panel detailPanel = new Panel { Dock = DockStyle.Fill };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 40 };
        private ItemManager shownManager;
        private Control shownControl;

        public ManagementClient(LoadedPlugins plugins)
        {
            this.plugins = plugins;
        }

        /// <summary>What a tree node stands for: an item node, or one item of it.</summary>
        public class NodeTag
        {
            public ItemNode ItemNode;
            public Item Item;
        }

        public Form Start(Options options)
        {
            var tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            tree.Nodes.AddRange(BuildTree().ToArray());
            tree.ExpandAll();
            Print(tree.Nodes, 0);

            var save = new Button { Text = "Save", Dock = DockStyle.Bottom };
            save.Click += (s, e) => Save();
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(tree);
            split.Panel2.Controls.Add(detailPanel);
            split.Panel2.Controls.Add(save);
            split.Panel2.Controls.Add(status);
            var form = new Form { Text = "Management Client (stand-in) - " + SiteFile.Current.Name, Size = new Size(1200, 800) };
            form.Controls.Add(split);
            // The splitter keeps its distance only once the window has its size.
            form.Load += (s, e) => split.SplitterDistance = 300;
            tree.AfterSelect += (s, e) => Show(e.Node.Tag as NodeTag);
            // The shown node's control is released before the window disposes its child controls.
            form.FormClosing += (s, e) => Release();

            if (options.Node != null)
            {
                var node = Find(tree.Nodes, options.Node);
                if (node == null)
                {
                    Console.WriteLine("No node or item named " + options.Node);
                }
                else
                {
                    form.Load += (s, e) => tree.SelectedNode = node;
                }
            }
            return form;
        }

        /// <summary>One tree per plug-in definition: its item nodes, each with its items and child nodes.</summary>
        public List<TreeNode> BuildTree()
        {
            var roots = new List<TreeNode>();
            foreach (var definition in plugins.Initialized)
            {
                List<ItemNode> itemNodes;
                try
                {
                    itemNodes = definition.ItemNodes ?? new List<ItemNode>();
                }
                catch (Exception ex)
                {
                    roots.Add(new TreeNode(definition.Name + " (ItemNodes failed: " + Program.Describe(ex) + ")"));
                    continue;
                }
                var root = new TreeNode(string.IsNullOrEmpty(definition.SharedNodeName) ? definition.Name : definition.SharedNodeName + " / " + definition.Name);
                root.Nodes.AddRange(itemNodes.Select(n => NodeOf(n, null)).ToArray());
                roots.Add(root);
            }
            return roots;
        }

        private TreeNode NodeOf(ItemNode itemNode, Item parentItem)
        {
            var node = new TreeNode(itemNode.ItemsAllowed == ItemsAllowed.Many ? itemNode.NodesName : itemNode.NodeName)
            {
                Tag = new NodeTag { ItemNode = itemNode }
            };
            Item firstItem = null;
            try
            {
                if (itemNode.ItemManager != null)
                {
                    if (!initializedManagers.Contains(itemNode.ItemManager))
                    {
                        itemNode.ItemManager.Init();
                        initializedManagers.Add(itemNode.ItemManager);
                    }
                    var items = itemNode.ItemManager.GetItems(parentItem) ?? new List<Item>();
                    firstItem = items.FirstOrDefault();
                    if (itemNode.ItemsAllowed == ItemsAllowed.Many)
                    {
                        node.Nodes.AddRange(items.Select(i => new TreeNode(i.Name) { Tag = new NodeTag { ItemNode = itemNode, Item = i } }).ToArray());
                    }
                    else
                    {
                        ((NodeTag)node.Tag).Item = firstItem;
                    }
                }
            }
            catch (Exception ex)
            {
                node.Nodes.Add(new TreeNode("(items failed: " + Program.Describe(ex) + ")"));
            }
            node.Nodes.AddRange(itemNode.ChildNodes.Select(c => NodeOf(c, firstItem)).ToArray());
            return node;
        }

        /// <summary>Shows the detail control of the node's ItemManager, filled with the node's item.</summary>
        public void Show(NodeTag tag)
        {
            var manager = tag?.ItemNode?.ItemManager;
            if (manager == null)
            {
                return;
            }
            try
            {
                if (manager != shownManager)
                {
                    Release();
                    shownManager = manager;
                    shownControl = manager.GenerateDetailUserControl();
                    if (shownControl == null)
                    {
                        Report(tag, "no detail control");
                        return;
                    }
                    shownControl.Dock = DockStyle.Fill;
                    detailPanel.Controls.Add(shownControl);
                }
                if (tag.Item != null)
                {
                    manager.FillUserControl(tag.Item);
                }
                else
                {
                    manager.ClearUserControl();
                }
                Report(tag, "shows " + shownControl?.GetType().FullName);
            }
            catch (Exception ex)
            {
                Report(tag, Program.Describe(ex));
            }
        }

        private void Save()
        {
            try
            {
                status.Text = shownManager == null ? string.Empty : shownManager.ValidateAndSaveUserControl() ? "Saved" : "Not saved: the control did not validate";
            }
            catch (Exception ex)
            {
                status.Text = "Save failed: " + Program.Describe(ex);
            }
            Console.WriteLine(status.Text);
        }

        private void Report(NodeTag tag, string text)
        {
            status.Text = (tag.Item?.Name ?? tag.ItemNode.NodeName) + ": " + text;
            Console.WriteLine("Selected " + status.Text);
        }

        private void Release()
        {
            if (shownManager != null)
            {
                try
                {
                    shownManager.ReleaseUserControl();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ReleaseUserControl failed: " + Program.Describe(ex));
                }
            }
            if (shownControl != null)
            {
                detailPanel.Controls.Remove(shownControl);
                // A manager's ReleaseUserControl may have disposed its control already.
                if (!shownControl.IsDisposed)
                {
                    shownControl.Dispose();
                }
            }
            shownManager = null;
            shownControl = null;
        }

        public void Close()
        {
            Release();
            foreach (var manager in initializedManagers)
            {
                try
                {
                    manager.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("ItemManager Close failed: " + Program.Describe(ex));
                }
            }
            initializedManagers.Clear();
        }

        private static TreeNode Find(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    return node;
                }
                var found = Find(node.Nodes, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void Print(TreeNodeCollection nodes, int depth)
        {
            foreach (TreeNode node in nodes)
            {
                Console.WriteLine(new string(' ', depth * 2) + node.Text);
                Print(node.Nodes, depth + 1);
            }
        }
    }
}
