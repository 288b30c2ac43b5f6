using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// A named list of elements that is pushed to the devices it names. Two lists are the same list
    /// when their ids are equal. The stored lists are instances of the derived list types, which
    /// are known to the serializer.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.ListManagement")]
    [KnownType(typeof(LicensePlate.LicensePlateList))]
    public class SynchronizableList<T> : IEquatable<SynchronizableList<T>> where T : ListElement
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<FQID> Devices { get; set; } = new List<FQID>();

        /// <summary>
        /// Roles that had access to the list before permissions were kept as items.
        /// </summary>
        [DataMember]
        public List<string> UserRoleIds { get; set; } = new List<string>();

        [DataMember]
        public bool IsSynchronized { get; set; }

        [DataMember]
        public List<T> Elements { get; set; } = new List<T>();

        public bool Equals(SynchronizableList<T> other)
        {
            return other != null && other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SynchronizableList<T>);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
