// Stand-in for the VMS SDK (VideoOS.*): an alarm of the VMS: the event header of its source and the devices
// it references. See the README.
using System.Collections.Generic;

namespace VideoOS.Platform.Data
{
    public class Alarm
    {
        public EventHeader EventHeader { get; set; }

        public List<Reference> ReferenceList { get; set; } = new List<Reference>();
    }
}
