using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// One entry of a <see cref="SynchronizableList{T}"/>. LastChanged is kept in UTC and decides
    /// which copy wins when two edits of a list are merged.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.ListManagement")]
    public abstract class ListElement : IEquatable<ListElement>
    {
        [Browsable(false)]
        [DataMember]
        public Guid Id { get; set; } = Guid.NewGuid();

        [Browsable(false)]
        [DataMember]
        public DateTime LastChanged { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Version of the element type; stored with the library so older clients refuse newer data.
        /// </summary>
        [Browsable(false)]
        public abstract Version CurrentVersion { get; }

        public abstract bool Equals(ListElement other);
    }
}
