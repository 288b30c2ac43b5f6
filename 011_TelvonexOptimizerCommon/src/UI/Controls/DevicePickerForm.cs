/*
 * Builds a two-level tree from the configuration. Top nodes carry the parent item's name and no
 * Tag, and child nodes are devices with their Item as Tag. Each change of the filter text or the
 * enabled check box rebuilds the tree from scratch, and ticks or selection come back from
 * selectedItems, not from the old nodes. Accept reads the ticked children, or the one selected
 * child, and merges them into selectedItems before closing with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// Dialog that lists the site's devices of the given kinds under their hardware and lets the
    /// user pick one or, with multiSelect, several. The text box filters by name; with
    /// showEnableFilter a check box hides disabled devices.
    /// </summary>
    [Localizable(false)]
    public class DevicePickerForm : OptimizerForm
    {
        private readonly List<Guid> kindFilter;
        private readonly bool multiSelect;
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox filterBox = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox enabledOnly = new CheckBox { Dock = DockStyle.Top, Text = "Only enabled devices", Checked = true };
        private List<Item> selectedItems = new List<Item>();

        public DevicePickerForm(string title, List<Guid> kindFilter, bool showEnableFilter, bool multiSelect, string association, bool showMotionFilter)
        {
            // A null kind list means cameras only.
            this.kindFilter = kindFilter ?? new List<Guid> { Kind.Camera };
            this.multiSelect = multiSelect;
            Text = title;
            Width = 420;
            Height = 520;

            tree.CheckBoxes = multiSelect;
            // The association string is the starting name filter.
            filterBox.Text = association ?? string.Empty;
            enabledOnly.Visible = showEnableFilter;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so only Accept closes the dialog through it.
            var ok = new Button { Text = "OK" };
            ok.Click += (o, e) => Accept();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(tree);
            Controls.Add(enabledOnly);
            Controls.Add(filterBox);
            Controls.Add(buttons);

            filterBox.TextChanged += (o, e) => FillTree();
            enabledOnly.CheckedChanged += (o, e) => FillTree();
            // e.Action is Unknown when code sets the check, including the child updates below. The
            // cascade therefore runs only for user clicks and does not recurse.
            tree.AfterCheck += (o, e) =>
            {
                // A checked hardware node checks all its devices.
                if (e.Action != TreeViewAction.Unknown && e.Node.Tag == null)
                {
                    foreach (TreeNode child in e.Node.Nodes)
                    {
                        child.Checked = e.Node.Checked;
                    }
                }
            };
            Load += (o, e) => FillTree();
        }

        /// <summary>
        /// The devices picked; set before showing to have them ticked.
        /// </summary>
        public List<Item> SelectedItems
        {
            get => selectedItems;
            // The setter copies the list, so later changes to the caller's list do not reach the
            // dialog; null becomes an empty list.
            set => selectedItems = value?.ToList() ?? new List<Item>();
        }

        public List<FQID> SelectedFqids => selectedItems.Select(i => i.FQID).ToList();

        private IEnumerable<Item> Devices()
        {
            var filter = filterBox.Text.Trim();
            // Folders are left out. The enabled test applies only when the check box is shown and
            // ticked, and the name test is a case-insensitive substring match on the trimmed text.
            return kindFilter.SelectMany(kind => Configuration.Instance.GetItemsByKind(kind))
                .Where(i => i.FQID.FolderType == FolderType.No)
                .Where(i => !enabledOnly.Visible || !enabledOnly.Checked || i.Enabled)
                .Where(i => filter.Length == 0 || i.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(i => i.Name);
        }

        private void FillTree()
        {
            // Matching by ObjectId lets fresh configuration items match the Item objects given to
            // SelectedItems.
            var selectedIds = new HashSet<Guid>(selectedItems.Select(i => i.FQID.ObjectId));
            tree.BeginUpdate();
            tree.Nodes.Clear();
            // Devices without a parent share one node with an empty name, and the groups sort by
            // name.
            foreach (var group in Devices().GroupBy(i => i.GetParent()?.Name ?? string.Empty).OrderBy(g => g.Key))
            {
                var parent = new TreeNode(group.Key);
                foreach (var device in group)
                {
                    var node = new TreeNode(device.Name) { Tag = device, Checked = multiSelect && selectedIds.Contains(device.FQID.ObjectId) };
                    parent.Nodes.Add(node);
                    if (!multiSelect && selectedIds.Contains(device.FQID.ObjectId))
                    {
                        tree.SelectedNode = node;
                    }
                }
                tree.Nodes.Add(parent);
            }
            tree.ExpandAll();
            tree.EndUpdate();
        }

        private void Accept()
        {
            var nodes = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>());
            var picked = multiSelect
                ? nodes.Where(n => n.Checked).Select(n => (Item)n.Tag).ToList()
                : new[] { tree.SelectedNode?.Tag as Item }.Where(i => i != null).ToList();
            // An empty pick leaves the dialog open and selectedItems unchanged.
            if (!picked.Any())
            {
                return;
            }

            // Devices hidden by the filters stay selected.
            var shown = new HashSet<Guid>(nodes.Select(n => ((Item)n.Tag).FQID.ObjectId));
            // For example, say A and B are selected, the filter shows only B and C, and the user
            // ticks C. The result is A plus C, because B was shown and unticked. In single-select
            // mode the pick replaces the whole list.
            selectedItems = multiSelect ? selectedItems.Where(i => !shown.Contains(i.FQID.ObjectId)).Concat(picked).ToList() : picked;
            DialogResult = DialogResult.OK;
        }
    }
}
