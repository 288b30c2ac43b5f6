/*
 * Event arguments carrying a single selected flag, given at construction and settable afterwards.
 */
using System;

namespace CameraAssistantExtension.SystemOverview.Private
{
    internal class SelectionStatusArgs : EventArgs
    {
        internal SelectionStatusArgs(bool selected)
        {
            Selected = selected;
        }

        internal bool Selected { get; set; }
    }
}
