/*
 * Describes one menu entry: its title, view kind, optional relative path, view identifier and beta
 * flag, all fixed at construction. Only Children can change, so a folder entry can collect
 * sub-entries after it is built.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry.Common
{
    internal class ViewMenuItem
    {
        public List<ViewMenuItem> Children { get; } = new List<ViewMenuItem>();

        public ViewMenuItem(string name, ViewTypes type, string url, SecureEntryViews view, bool isBeta = false)
        {
            Title = name;
            Type = type;
            View = view;
            Url = url;
            IsBeta = isBeta;
        }

        public string Title { get; }

        public ViewTypes Type { get; }

        public SecureEntryViews View { get; }

        public string Url { get; }

        public bool IsBeta { get; }
    }
}
