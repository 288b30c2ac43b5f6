using VideoOS.Platform;

namespace PelreTro
{
    /// <summary>
    /// Message payload pairing a message type with the view item and window it concerns and a
    /// toolbar plugin instance.
    /// </summary>
    public class MessageData
    {
        public VideoDewarpDefinition.MessageType MessageType { get; set; }
        public FQID ViewItemInstanceFQID { get; set; }
        public FQID WindowFQID { get; set; }
        public Client.SetViewItemToolbarPluginInstance viewItemToolbarPluginInstance { get; set; }
    }
}
