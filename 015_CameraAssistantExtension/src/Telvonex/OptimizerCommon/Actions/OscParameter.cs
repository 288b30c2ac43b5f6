/*
 * Stores the cameras of an on-screen-control preset as a list of strings. Before serializing, the
 * FQIDs in Cameras are turned into XML strings in cameraXml, and after deserializing they are
 * rebuilt into Cameras, while FeatureName is written as it is.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// An on-screen-control preset: the feature to run on each of the cameras.
    /// </summary>
    [DataContract]
    public class OscParameter : IParameter
    {
        [DataMember]
        private List<string> cameraXml;

        /// <summary>
        /// Not a data member, and the data contract serializer does not run this initializer, so
        /// after a load the list comes from OnDeserialized, which gives an empty list when no XML
        /// was stored.
        /// </summary>
        public List<FQID> Cameras { get; set; } = new List<FQID>();

        [DataMember]
        public string FeatureName { get; set; }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) => cameraXml = FqidListSerializer.ToXml(Cameras);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => Cameras = FqidListSerializer.FromXml(cameraXml);
    }
}
