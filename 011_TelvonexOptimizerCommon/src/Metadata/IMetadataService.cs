/*
 * Converts between a MetadataStream object and its serialized form in a Stream.
 */
using System.IO;

namespace Telvonex.OptimizerCommon.Metadata
{
    public interface IMetadataService
    {
        MetadataStream Read(Stream stream);
        void Write(Stream stream, MetadataStream metadataStream);
    }
}
