/*
 * Stacks notification bars in a table layout. The container becomes visible when a bar is added
 * through it and hides again once its last bar is removed or all bars are cleared.
 */
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    public class NotificationBarContainer : TableLayoutPanel
    {
        public NotificationBarContainer()
        {
            Visible = false;
            AutoSize = true;
            Margin = new Padding(0);
        }

        public void ShowNotificationBar(Control notificationBar)
        {
            // A bar that is already shown is ignored, so it keeps its position and settings.
            if (!Controls.Contains(notificationBar))
            {
                Visible = true;
                this.Controls.Add(notificationBar);
                // Tab order follows the bar's child index, which reflects the order in which bars
                // were added.
                notificationBar.TabIndex = this.Controls.GetChildIndex(notificationBar);
                notificationBar.TabStop = true;
                notificationBar.Margin = new Padding(0);
                notificationBar.Dock = DockStyle.Fill;
            }
        }

        public void HideNotificationBar(Control notificationBar)
        {
            if (Controls.Contains(notificationBar))
            {
                Controls.Remove(notificationBar);
                // The container stays visible while any other bar remains.
                if (Controls.Count == 0)
                {
                    Visible = false;
                }
            }
        }

        public void ClearNotificationBars()
        {
            Controls.Clear();
            Visible = false;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
