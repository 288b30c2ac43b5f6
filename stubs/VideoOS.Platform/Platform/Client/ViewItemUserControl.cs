// Stand-in for the VMS SDK (VideoOS.*): the base of a view item's WinForms control. See the README.
using System;
using System.Windows.Forms;

namespace VideoOS.Platform.Client
{
    public class ViewItemUserControl : UserControl
    {
        public event EventHandler ClickEvent;
        public event EventHandler DoubleClickEvent;

        public WindowInformation WindowInformation { get; set; }

        public virtual bool Selectable => true;
        public virtual bool Maximizable => true;
        public virtual bool Selected { get; set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Print()
        {
        }

        protected void FireClickEvent()
        {
            ClickEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void FireDoubleClickEvent()
        {
            DoubleClickEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
