// Stand-in for the VMS SDK (VideoOS.*): the base of a plug-in's manager of one item node's items and their
// detail control in the Management Client. See the README.
using System;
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

        /// <summary>Raised when the detail control reports a change made by the user (the host then offers to save).</summary>
        public event EventHandler ConfigurationChangedByUser;

        /// <summary>Wired to a detail control's change event by the plug-in.</summary>
        protected void ConfigurationChangedByUserHandler(object sender, EventArgs e)
        {
            ConfigurationChangedByUser?.Invoke(this, e);
        }

        public virtual bool IsContextMenuValid(string command)
        {
            return true;
        }
    }
}
