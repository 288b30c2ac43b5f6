// Stand-in for the VMS SDK (VideoOS.*): a driver's answer to a DriverCommandData. See the README.
namespace VideoOS.Platform.Messaging
{
    public class DriverResponseData
    {
        public bool Success { get; set; }
        public string Response { get; set; }
        public string ErrorText { get; set; }
        public object SyncObject { get; set; }
    }
}
