using System;

namespace Telvonex.MipSdkExtensions.Definitions
{
    /// <summary>
    /// One message definition of an audit log dictionary, in the form that crosses the IPC
    /// channel; the helper turns it into the VMS's LogMessage.
    /// </summary>
    [Serializable]
    public class SerializableLogMessage
    {
        public SerializableLogMessage(string id, string category, string message, string group, string severity, string status, Guid relatedObjectKind)
        {
            Id = id;
            Category = category;
            Message = message;
            Group = group;
            Severity = severity;
            Status = status;
            RelatedObjectKind = relatedObjectKind;
        }

        public string Id { get; }

        public string Category { get; }

        public string Message { get; }

        public string Group { get; }

        public string Severity { get; }

        public string Status { get; }

        public Guid RelatedObjectKind { get; }
    }
}
