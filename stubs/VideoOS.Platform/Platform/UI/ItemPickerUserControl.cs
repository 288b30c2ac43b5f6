// Stand-in for the VMS SDK (VideoOS.*): the item picker control, a checked list of the items of the filtered kinds
// found in the items handed to it (and their children). See the README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    public class ItemPickerUserControl : UserControl
    {
        private readonly CheckedListBox listBox = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private List<Item> itemsToSelectFrom = new List<Item>();

        public ItemPickerUserControl()
        {
            Controls.Add(listBox);
        }

        public List<Guid> KindFilter { get; set; } = new List<Guid>();

        public Guid KindSelected { get; set; }

        /// <summary>
        /// SingleSelect, the two user-selectable flags and the two tab flags are only stored in
        /// this stub and nothing here reads them, so any number of items can be checked, unlike the
        /// SDK control, where SingleSelect limits the pick to one item.
        /// </summary>
        public bool SingleSelect { get; set; }

        public bool KindUserSelectable { get; set; }

        public bool CategoryUserSelectable { get; set; }

        public bool ServerTabVisible { get; set; }

        public bool GroupTabVisible { get; set; }

        public bool ShowDisabledItems { get; set; }

        /// <summary>The items (with their children) to pick from; those of the filtered kinds are listed.</summary>
        public List<Item> ItemsToSelectFrom
        {
            get => itemsToSelectFrom;
            set
            {
                itemsToSelectFrom = value ?? new List<Item>();
                Init();
            }
        }

        /// <summary>The checked items.</summary>
        public List<Item> ItemsSelected
        {
            get => listBox.CheckedItems.Cast<Entry>().Select(e => e.Item).ToList();
            set
            {
                for (int i = 0; i < listBox.Items.Count; i++)
                {
                    listBox.SetItemChecked(i, value?.Any(v => v.FQID.ObjectId == ((Entry)listBox.Items[i]).Item.FQID.ObjectId) == true);
                }
            }
        }

        public void Init()
        {
            var selected = ItemsSelected;
            listBox.Items.Clear();
            foreach (var item in Flatten(itemsToSelectFrom).Where(i => KindFilter.Count == 0 || KindFilter.Contains(i.FQID.Kind))
                         .Where(i => ShowDisabledItems || i.Enabled).GroupBy(i => i.FQID.ObjectId).Select(g => g.First()))
            {
                listBox.Items.Add(new Entry(item), selected.Any(s => s.FQID.ObjectId == item.FQID.ObjectId));
            }
        }

        private static IEnumerable<Item> Flatten(IEnumerable<Item> items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in Flatten(item.GetChildren()))
                {
                    yield return child;
                }
            }
        }

        private class Entry
        {
            public Entry(Item item) => Item = item;

            public Item Item { get; }

            public override string ToString() => Item.Name;
        }
    }
}
