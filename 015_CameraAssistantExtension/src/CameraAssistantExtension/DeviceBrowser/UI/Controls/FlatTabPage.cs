/*
 * Describes one tab of FlatTabControl: an Id used to match pages, a display name, an optional icon
 * and Theme, and its content control. The content is either passed in directly or built on the
 * first GetContent call by invoking the handler with the stored context, then cached; ClearContent
 * drops the cache so that a handler, if present, builds the content again.
 */
using System.Drawing;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI;

namespace CameraAssistantExtension.DeviceBrowser.UI.Controls
{
    class FlatTabPage
    {
        readonly ContentNeededEventHandler contentNeededEventHandler;
        readonly object context;
        Control content;

        public FlatTabPage(string id, string name, Image icon, Control content)
        {
            this.Id = id;
            this.Name = name;
            this.Icon = icon;
            this.content = content;
        }

        public FlatTabPage(string id, string name, Image icon, ContentNeededEventHandler contentNeededEventHandler, object context)
            : this(id, name, icon, null)
        {
            this.contentNeededEventHandler = contentNeededEventHandler;
            this.context = context;
        }

        public string Id { get; private set; }

        public string Name { get; set; }

        public Image Icon { get; set; }

        public Theme Theme { get; set; }

        public Control GetContent()
        {
            if (content == null && contentNeededEventHandler != null)
            {
                content = contentNeededEventHandler(this, context);
            }

            return content;
        }

        public void ClearContent()
        {
            content = null;
        }
    }
}
