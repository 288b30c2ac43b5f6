// Stand-in for the VMS SDK (VideoOS.*): the data of a SystemConfigurationChangedDetailsIndication: which items of
// the configuration changed. See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    public class SystemConfigurationChangedDetailsIndicationData
    {
        public List<SystemConfigurationChangedDetails> DetailsList { get; set; } = new List<SystemConfigurationChangedDetails>();
    }
}
