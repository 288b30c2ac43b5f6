// Stand-in for the VMS SDK (VideoOS.*): a recording server of the site file. See the README.
namespace VideoOS.Platform.ConfigurationItems
{
    public class RecordingServer
    {
        private readonly Item item;

        internal RecordingServer(Item item)
        {
            this.item = item;
        }

        public string Id => item.FQID.ObjectId.ToString();

        public string DisplayName => item.Name;

        public string HostName => item.FQID.ServerId?.ServerHostname;

        public bool Enabled => item.Enabled;

        /// <summary>The configuration API path of the server.</summary>
        public string Path => "RecordingServer[" + item.FQID.ObjectId + "]";
    }
}
