/*
 * StartAsync searches for video objects, raises OnObjectsFound with the objects it finds, and
 * returns a SearchReport at the end. The token cancels the search.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Metadata.EventSearch;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    public interface IVideoObjectSource
    {
        event EventHandler<VideoObjectsFoundEventArgs> OnObjectsFound;
        Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default);
    }
}
