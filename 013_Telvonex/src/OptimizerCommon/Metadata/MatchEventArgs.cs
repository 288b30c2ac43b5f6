namespace Telvonex.OptimizerCommon.Metadata
{
    using System;
    using System.Collections.Generic;
    using VideoOS.Platform;

    /// <summary>
    /// Carries one metadata event that matched a rule; all values are fixed at construction and are
    /// not checked for null, so handlers must not assume any are set.
    /// </summary>
    public class MatchEventArgs : EventArgs
    {
        public MatchEventArgs(DateTime timestamp, Item metadataItem, List<SimpleItem> simpleItems, EventRule matchedRule, object cookie,
            string eventTopic = null, long? id = null)
        {
            this.EventTopic = eventTopic;
            this.Id = id;
            this.Timestamp = timestamp;
            this.MetadataItem = metadataItem;
            this.SimpleItems = simpleItems;
            this.MatchedRule = matchedRule;
            this.Cookie = cookie;
        }

        public DateTime Timestamp { get; private set; }
        public Item MetadataItem { get; private set; }
        public List<SimpleItem> SimpleItems { get; private set; }
        public EventRule MatchedRule { get; private set; }
        /// <summary>
        /// Passed through as given; this class never reads or interprets it.
        /// </summary>
        public object Cookie { get; private set; }
        /// <summary>
        /// The topic of the matched event.
        /// </summary>
        public string EventTopic { get; private set; }
        /// <summary>
        /// An id the searcher gives events that belong together (e.g. the reads of one car), or null.
        /// </summary>
        public long? Id { get; private set; }
    }
}
