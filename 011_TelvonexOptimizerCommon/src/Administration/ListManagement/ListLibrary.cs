using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// All lists of one kind, stored as one object. Version is null in libraries written before it
    /// was kept.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/CameraAssistantExtension.ListManagement")]
    public class ListLibrary<T> where T : ListElement
    {
        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public List<SynchronizableList<T>> Lists { get; set; } = new List<SynchronizableList<T>>();
    }
}
