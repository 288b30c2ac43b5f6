/*
 * Binding source that raises list-change notifications through the synchronization context of the
 * thread that created it. Item updates made from a background reset task then reach bound controls
 * on that thread.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace CameraAssistantExtension.PasswordManagement
{
    class SyncBindingSource : BindingSource
    {
        private SynchronizationContext syncContext;

        public SyncBindingSource()
        {
            // Captured at construction. Created on a thread without a context, this is null and
            // changes are raised directly.
            syncContext = SynchronizationContext.Current;
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            if (syncContext != null)
            {
                // Send blocks the caller until the handler has run on the captured context.
                syncContext.Send(delegate { base.OnListChanged(e); }, null);
            }
            else
            {
                base.OnListChanged(e);
            }
        }
    }
}
