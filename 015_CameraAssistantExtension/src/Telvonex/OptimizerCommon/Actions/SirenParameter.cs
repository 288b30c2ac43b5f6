using System.Collections.Generic;
using System.Runtime.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Actions
{
    /// <summary>
    /// A siren preset: the profile to start or stop on each of the siren devices.
    /// </summary>
    [DataContract]
    public class SirenParameter : IParameter
    {
        [DataMember]
        private List<string> sirenXml;

        public List<FQID> Sirens { get; set; } = new List<FQID>();

        [DataMember]
        public string ProfileName { get; set; }

        [DataMember]
        public SirenMethod Method { get; set; }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) => sirenXml = FqidListSerializer.ToXml(Sirens);

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => Sirens = FqidListSerializer.FromXml(sirenXml);
    }
}
