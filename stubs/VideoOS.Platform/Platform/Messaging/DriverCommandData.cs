// Stand-in for the VMS SDK (VideoOS.*): a command for a device's driver ("GET:path" / "POST:path", parameter). See the README.
namespace VideoOS.Platform.Messaging
{
    public class DriverCommandData
    {
        public string Command { get; set; }
        public string Parameter { get; set; }
        public object SyncObject { get; set; }
    }
}
