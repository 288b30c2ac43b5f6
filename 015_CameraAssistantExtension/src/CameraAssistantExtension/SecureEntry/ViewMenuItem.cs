/*
 * Plain data for one menu entry: title, native or web view kind, relative URL (null for native
 * views), the view it selects, and child entries.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry
{
    class ViewMenuItem : IMenuItem 
    {
        public string Title { get; }
        public ViewTypes Type { get; }
        public SecureEntryViews View { get; }
        public string Url { get; }
        /// <summary>
        /// Starts empty and stays mutable, so entries can be given children after construction.
        /// </summary>
        public List<IMenuItem> Children { get; } = new List<IMenuItem>();

        public ViewMenuItem(string name, ViewTypes type, string url, SecureEntryViews view)
        {
            Title = name;
            Type = type;
            View = view;
            Url = url;
            
        }
    }
}
