// Stand-in for the VMS SDK (VideoOS.*): the base of one search run by a search agent over its scope. See the README.
using System;
using System.Collections.Generic;
using System.Threading;

namespace VideoOS.Platform.Search
{
    public abstract class SearchDefinition
    {
        protected SearchDefinition(SearchScope searchScope)
        {
            SearchScope = searchScope;
        }

        public SearchScope SearchScope { get; }

        public virtual void Close()
        {
        }

        /// <summary>Raised with the results the search finds (the Smart Client shows them).</summary>
        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;

        /// <summary>Runs the search over its scope (the Smart Client calls it; it returns when the search is done).</summary>
        public void StartSearch(Guid sessionId, CancellationToken cancellationToken)
        {
            Search(sessionId, SearchScope.FromTime, SearchScope.ToTime, SearchScope.Items, cancellationToken);
        }

        protected void FireSearchResultsReadyEvent(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            SearchResultsReady?.Invoke(this, new SearchResultsReadyEventArgs(sessionId, new List<SearchResultData>(results)));
        }

        /// <summary>Searches the items over the time span; results are handed on as they are found.</summary>
        protected abstract void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken);
    }
}
