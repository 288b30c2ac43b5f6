// Stand-in for the VMS SDK (VideoOS.*): what of an event line a filter condition compares (its source device or its topic/message). See the README.
namespace VideoOS.Platform.Proxy.Alarm
{
    public enum Target
    {
        EventSource,
        TopicName,
        Message
    }
}
