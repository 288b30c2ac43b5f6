/*
 * Extension method that runs a delegate on the control's UI thread, marshalling it through a
 * blocking Invoke only when called from another thread.
 */
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.Util
{
    public static class InvokeHelper
    {
        public static void InvokeIfRequired(this Control control, MethodInvoker action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
