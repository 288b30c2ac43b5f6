// Stand-in for the VMS SDK (VideoOS.*): the item picker dialog, a list of the configuration's items of the filtered
// kind (those the IsItemVisibleEvent handler leaves visible); OK picks the selected one. See the README.
using System;
using System.Linq;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    public class ItemPickerForm : Form
    {
        private readonly ListBox listBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public ItemPickerForm()
        {
            Text = "Select item";
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            Controls.Add(listBox);
            Controls.Add(ok);
            AcceptButton = ok;
            listBox.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; };
            FormClosing += (s, e) => SelectedItem = DialogResult == DialogResult.OK ? listBox.SelectedItem as Item : null;
        }

        public delegate void IsItemVisibleEventHandler(IsItemVisibleEventArgs e);

        public event IsItemVisibleEventHandler IsItemVisibleEvent;

        /// <summary>The kind listed; the list is filled when the dialog is shown.</summary>
        public Guid KindFilter { get; set; }

        public Item SelectedItem { get; private set; }

        public void Init()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            listBox.Items.Clear();
            foreach (var item in Configuration.Instance.GetItemsByKind(KindFilter).Where(i => i.FQID.Kind == KindFilter))
            {
                var args = new IsItemVisibleEventArgs(item);
                IsItemVisibleEvent?.Invoke(args);
                if (args.Visible)
                {
                    listBox.Items.Add(item);
                }
            }
        }

        public class IsItemVisibleEventArgs : EventArgs
        {
            public IsItemVisibleEventArgs(Item item)
            {
                Item = item;
            }

            public Item Item { get; }

            public bool Visible { get; set; } = true;
        }
    }
}
