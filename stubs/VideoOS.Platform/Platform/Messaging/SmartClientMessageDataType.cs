// Stand-in for the VMS SDK (VideoOS.*): the kind of a message the Smart Client shows at the top of its window. See the README.
namespace VideoOS.Platform.Messaging
{
    public enum SmartClientMessageDataType
    {
        Info,
        Information,
        Attention,
        Warning,
        Error
    }
}
