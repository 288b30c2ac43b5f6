/*
 * StartAsync runs a metadata search and raises OnMetadata for results and OnProgress for progress.
 * It returns the searched ranges, which SearchedRanges also exposes; the token cancels the search.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    public interface IMetadataReader
    {
        event EventHandler<MetadataEventArgs> OnMetadata;
        event EventHandler<MetadataProgressEventArgs> OnProgress;
        SearchedRangeCollection SearchedRanges { get; }
        Task<SearchedRangeCollection> StartAsync(SearchParameters searchParameters, CancellationToken ct = default);
    }
}
