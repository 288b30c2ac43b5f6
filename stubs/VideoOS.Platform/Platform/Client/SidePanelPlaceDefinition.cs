// Stand-in for the VMS SDK (VideoOS.*): where a side panel shows (work space and its states). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }
}
