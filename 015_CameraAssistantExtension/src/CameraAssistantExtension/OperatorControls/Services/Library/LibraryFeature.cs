/*
 * Data-contract entry that pairs a feature with edit and visibility flags.
 */
using System.Runtime.Serialization;
using Telvonex.Osc.Data;

namespace CameraAssistantExtension.OperatorControls.Services.Library
{
    [DataContract]
    public class LibraryFeature
    {
        private bool visible;

        public LibraryFeature(Feature feature = null)
        {
            Feature = feature;
        }

        [DataMember]
        public Feature Feature { get; set; }

        [DataMember]
        public bool Editable { get; set; }

        /// <summary>
        /// Editable entries always read as visible. The setter only affects non-editable ones, and
        /// the serialized value is the computed result.
        /// </summary>
        [DataMember]
        public bool Visible { get => Editable || visible; set => visible = value; }
    }
}
