/*
 * Carries one line of log text from a window to subscribers of its log event.
 */
using System;

namespace MineNo.UpgradeTasks
{
    public class NewLogEntryEventArgs : EventArgs
    {
        public NewLogEntryEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
