// Stand-in for the VMS SDK (VideoOS.*): where a work space toolbar button shows (work spaces and states). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public class WorkSpaceToolbarPlaceDefinition
    {
        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }
}
