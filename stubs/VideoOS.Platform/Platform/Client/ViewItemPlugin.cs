// Stand-in for the VMS SDK (VideoOS.*): the base of a Smart Client view item type a plug-in registers. See the README.
using System;
using System.Drawing;

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual Image Icon => null;

        /// <summary>Hides the item from the Smart Client's setup list of view items.</summary>
        public virtual bool HideSetupItem => false;

        public abstract void Init();
        public abstract void Close();
        public abstract ViewItemManager GenerateViewItemManager();
    }
}
