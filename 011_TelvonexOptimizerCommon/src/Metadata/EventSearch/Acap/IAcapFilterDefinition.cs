/*
 * Ties a metadata key to a value converter and a value-mapping method.
 */
using Telvonex.OptimizerCommon.Metadata.Data;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public interface IAcapFilterDefinition
    {
        string MetadataKey { get; }
        IFilterValueConverter Converter { get; }

        string GetValue(string value);
    }
}
