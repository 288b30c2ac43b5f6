/*
 * Pairs a fixed display name for a TabLinkBar link with caller data that can be replaced later.
 */
namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    class TabLinkBarItem
    {
        public TabLinkBarItem(string name, object userData)
        {
            Name = name;
            UserData = userData;
        }

        public string Name { get; private set; }

        public object UserData { get; set; }
    }
}
