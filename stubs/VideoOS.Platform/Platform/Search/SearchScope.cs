// Stand-in for the VMS SDK (VideoOS.*): what a search covers: a time span and the items chosen. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search
{
    public class SearchScope
    {
        public SearchScope(DateTime from, DateTime to, IEnumerable<Item> items)
        {
            FromTime = from;
            ToTime = to;
            Items = new List<Item>(items ?? new Item[0]);
        }

        public DateTime FromTime { get; }
        public DateTime ToTime { get; }
        public List<Item> Items { get; }
    }
}
