// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in's manager of one item node's items and their
// detail control in the Management Client. See the README.
using System.Collections.Generic;
using System.Windows.Forms;

namespace VideoOS.Platform.Admin
{
    public abstract class ItemManager
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        /// <summary>The WinForms control showing the selected item (null: none).</summary>
        public virtual UserControl GenerateDetailUserControl()
        {
            return null;
        }

        public virtual void ReleaseUserControl()
        {
        }

        public virtual void ClearUserControl()
        {
        }

        public virtual void FillUserControl()
        {
        }

        /// <summary>Shows the item in the detail control; by default the parameterless form.</summary>
        public virtual void FillUserControl(Item item)
        {
            FillUserControl();
        }

        public virtual bool ValidateAndSaveUserControl()
        {
            return true;
        }

        public virtual List<Item> GetItems()
        {
            return new List<Item>();
        }

        public virtual List<Item> GetItems(Item parentItem)
        {
            return GetItems();
        }

        public virtual Item GetItem(FQID fqid)
        {
            return GetItems().Find(i => i.FQID.ObjectId == fqid.ObjectId);
        }

        public virtual string GetItemName()
        {
            return string.Empty;
        }

        public virtual void SetItemName(string name)
        {
        }

        public virtual bool IsContextMenuValid(string command)
        {
            return true;
        }
    }
}
