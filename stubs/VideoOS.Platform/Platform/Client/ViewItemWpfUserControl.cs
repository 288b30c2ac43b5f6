// Stand-in for the VMS SDK (VideoOS.*): the base of a view item's WPF control. See the README.
using System;
using System.Windows.Controls;

namespace VideoOS.Platform.Client
{
    public class ViewItemWpfUserControl : UserControl
    {
        public event EventHandler ClickEvent;
        public event EventHandler DoubleClickEvent;

        /// <summary>Raised to the Smart Client: maximize the view item, or restore it.</summary>
        public event EventHandler MaximizeRequestEvent;
        public event EventHandler RestoreRequestEvent;

        public WindowInformation WindowInformation { get; set; }

        public virtual bool Selectable => true;
        public virtual bool Maximizable => true;
        public virtual bool Selected { get; set; }

        /// <summary>Whether the Smart Client shows its view item toolbar over the control.</summary>
        public virtual bool ShowToolbar => true;

        /// <summary>Set by the Smart Client when the view item is hidden (another is maximized).</summary>
        public virtual bool Hidden { get; set; }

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

        protected void FireMaximizeRequestEvent()
        {
            MaximizeRequestEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void FireRestoreRequestEvent()
        {
            RestoreRequestEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
