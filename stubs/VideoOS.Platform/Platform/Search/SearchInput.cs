// Stand-in for the VMS SDK (VideoOS.*): what one run of a search covers: session, time span, items and order. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search
{
    public class SearchInput
    {
        public SearchInput(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, SearchSortOrder sortOrder)
        {
            SessionId = sessionId;
            From = from;
            To = to;
            Items = items;
            SortOrder = sortOrder;
        }

        public Guid SessionId { get; }
        public DateTime From { get; }
        public DateTime To { get; }
        public IEnumerable<Item> Items { get; }
        public SearchSortOrder SortOrder { get; }
    }
}
