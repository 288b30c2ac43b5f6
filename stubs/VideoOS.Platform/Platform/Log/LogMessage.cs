// Stand-in for the VMS SDK (VideoOS.*): one message of a log message dictionary; its text holds {name} placeholders
// that an entry's parameters fill. See the README.
using System;

namespace VideoOS.Platform.Log
{
    public class LogMessage
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string Message { get; set; }
        public string Group { get; set; }
        public string Severity { get; set; }
        public string Status { get; set; }
        public Guid RelatedObjectKind { get; set; }
    }
}
