// Stand-in for the VMS SDK (VideoOS.*): where a view item toolbar button is shown: on which view item types,
// in which work spaces and work space states (empty: everywhere). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Client
{
    public class ViewItemToolbarPlaceDefinition
    {
        public List<Guid> ViewItemIds { get; set; } = new List<Guid>();
        public List<Guid> WorkSpaceIds { get; set; } = new List<Guid>();
        public List<WorkSpaceState> WorkSpaceStates { get; set; } = new List<WorkSpaceState>();
    }
}
