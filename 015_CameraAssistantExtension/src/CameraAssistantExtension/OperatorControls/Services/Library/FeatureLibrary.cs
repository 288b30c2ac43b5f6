/*
 * Serializable library contents: the stored features plus a restart flag that starts out true for
 * new instances.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CameraAssistantExtension.OperatorControls.Services.Library
{
    [DataContract]
    internal class FeatureLibrary
    {
        [DataMember]
        public IList<LibraryFeature> Features { get; set; }

        [DataMember]
        public bool RequiresRestart { get; set; } = true;
    }
}
