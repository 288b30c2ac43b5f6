/*
 * A per-view-item toolbar button whose click sends SetViewItemBackgroundMessage carrying the
 * stored message type, the view item and window ids, and the button itself. SetState lets the
 * action, label and icon be swapped after creation.
 */
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace PelreTro.Client
{
    public class SetViewItemToolbarPluginInstance : ViewItemToolbarPluginInstance
    {
        VideoDewarpDefinition.MessageType _messageType;
        System.Drawing.Image _icon;
        string _Text;

        Item _viewItemInstance;
        Item _window;

        public SetViewItemToolbarPluginInstance(VideoDewarpDefinition.MessageType messageType, System.Drawing.Image icon, string text)
        {
            _messageType = messageType;
            _icon = icon;
            _Text = text;
        }

        /// <summary>
        /// Must run before Activate, which reads FQID from both items stored here.
        /// </summary>
        public override void Init(Item viewItemInstance, Item window)
        {
            _viewItemInstance = viewItemInstance;
            _window = window;
            Title = _Text;
            Tooltip = _Text;
            Icon = _icon;
        }

        public void SetState(VideoDewarpDefinition.MessageType messageType, System.Drawing.Image icon, string text)
        {
            _messageType = messageType;
            _icon = icon;
            _Text = text;
            // Title and Tooltip are refreshed together with the fields, so the visible button
            // matches the action it will send.
            Title = _Text;
            Tooltip = _Text;
            Icon = _icon;
        }

        public override void Activate()
        {
            // The data carries this instance, so a handler receiving the message can call SetState
            // on the clicked button.
            Message message = new Message(VideoDewarpDefinition.SetViewItemBackgroundMessage);
            message.Data = new MessageData
            {
                MessageType = _messageType,
                ViewItemInstanceFQID = _viewItemInstance.FQID,
                WindowFQID = _window.FQID, viewItemToolbarPluginInstance = this
            };

            EnvironmentManager.Instance.SendMessage(message);
        }

        public override void Close()
        {
        }
    }
}
