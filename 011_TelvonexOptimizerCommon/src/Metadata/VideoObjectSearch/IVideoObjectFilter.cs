using System.Collections.Generic;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// A search filter that can tell whether an object passes it: the VideoObjectSearcher asks each
    /// filter of the search criteria that implements it, with the values chosen for that filter.
    /// </summary>
    public interface IVideoObjectFilter
    {
        bool IsMatch(VideoObject videoObject, IReadOnlyCollection<FilterValueBase> filterValues);
    }
}
