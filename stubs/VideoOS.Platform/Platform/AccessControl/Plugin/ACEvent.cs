// Stand-in for the VMS SDK (VideoOS.*): one event of an access-control system, of one of its event types, from one of its elements. See the README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    /// <summary>
    /// Event record set once in the constructor; null related-id or property sequences become empty
    /// lists, so readers need no null checks.
    /// </summary>
    public class ACEvent
    {
        public ACEvent(string id, string eventTypeId, string sourceId, DateTime timestampUtc, string message, string reason,
            IEnumerable<string> relatedCredentialHolderIds, IEnumerable<string> relatedElementIds, IEnumerable<ACProperty> properties)
        {
            Id = id;
            EventTypeId = eventTypeId;
            SourceId = sourceId;
            TimestampUtc = timestampUtc;
            Message = message;
            Reason = reason;
            RelatedCredentialHolderIds = (relatedCredentialHolderIds ?? Enumerable.Empty<string>()).ToList();
            RelatedElementIds = (relatedElementIds ?? Enumerable.Empty<string>()).ToList();
            Properties = (properties ?? Enumerable.Empty<ACProperty>()).ToList();
        }

        public string Id { get; }
        public string EventTypeId { get; }
        public string SourceId { get; }
        public DateTime TimestampUtc { get; }
        public string Message { get; }
        public string Reason { get; }
        public List<string> RelatedCredentialHolderIds { get; }
        public List<string> RelatedElementIds { get; }
        public List<ACProperty> Properties { get; }
    }
}
