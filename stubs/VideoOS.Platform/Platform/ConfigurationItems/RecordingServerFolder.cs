// Stand-in for the VMS SDK (VideoOS.*): the recording servers of a management server. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.ConfigurationItems
{
    public class RecordingServerFolder
    {
        internal RecordingServerFolder(IEnumerable<Item> servers)
        {
            RecordingServers = servers.Select(s => new RecordingServer(s)).ToList();
        }

        public List<RecordingServer> RecordingServers { get; }
    }
}
