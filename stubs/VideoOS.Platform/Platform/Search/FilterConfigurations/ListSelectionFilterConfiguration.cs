// Stand-in for the VMS SDK (VideoOS.*): a filter whose values are options chosen from a list (id and text). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search.FilterConfigurations
{
    public class ListSelectionFilterConfiguration : FilterConfigurationBase
    {
        public Dictionary<Guid, string> Items { get; } = new Dictionary<Guid, string>();
    }
}
