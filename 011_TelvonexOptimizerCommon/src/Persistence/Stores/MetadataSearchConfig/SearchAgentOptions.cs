/*
 * Base options for a search type, holding only whether it is enabled; subclasses choose the
 * starting value.
 */
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig
{
    [DataContract]
    public class SearchAgentOptions
    {
        public SearchAgentOptions(bool enabledByDefault)
        {
            Enabled = enabledByDefault;
        }

        [DataMember]
        public bool Enabled { get; set; }
    }
}
