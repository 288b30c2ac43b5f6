// Stand-in for the VMS SDK (VideoOS.*): the management server of a site as configuration, read from the site file. See the README.
using System.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class ManagementServer
    {
        private readonly Item item;

        public ManagementServer(FQID fqid)
        {
            item = SiteFile.Current.ManagementServer;
            ServerId = fqid?.ServerId ?? item.FQID.ServerId;
        }

        public ServerId ServerId { get; }

        public string Id => item.FQID.ObjectId.ToString();

        public string DisplayName => item.Name;

        public string ComputerName => ServerId.ServerHostname;

        public RecordingServerFolder RecordingServerFolder =>
            new RecordingServerFolder(item.GetChildren().Where(c => c.FQID.Kind == Kind.Server && c.FQID.ServerId?.ServerType == ServerId.CorporateRecordingServerType));
    }
}
