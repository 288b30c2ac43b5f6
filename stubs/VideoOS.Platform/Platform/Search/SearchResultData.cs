// Stand-in for the VMS SDK (VideoOS.*): the base of one search result (what, where, when). See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search
{
    public abstract class SearchResultData
    {
        protected SearchResultData(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
        public string Title { get; set; }
        public Item Item { get; set; }
        public ICollection<Item> RelatedItems { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime TriggerTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
