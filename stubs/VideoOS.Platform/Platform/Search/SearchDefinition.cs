// Stand-in for the VMS SDK (VideoOS.*): the base of one search run by a search agent over its scope. See the README.
using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform.Search.Errors;

namespace VideoOS.Platform.Search
{
    public abstract class SearchDefinition
    {
        protected SearchDefinition(SearchScope searchScope)
        {
            SearchScope = searchScope;
        }

        public SearchScope SearchScope { get; }

        /// <summary>The values the user chose for the filters (the Smart Client fills it before the search).</summary>
        public SearchCriteria SearchCriteria { get; } = new SearchCriteria();

        /// <summary>Raised with an error or warning of the search (the Smart Client shows it).</summary>
        public event EventHandler<SearchErrorEventArgs> ErrorOccurred;

        public virtual void Close()
        {
        }

        /// <summary>Raised with the results the search finds (the Smart Client shows them).</summary>
        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;

        /// <summary>Runs the search over its scope (the Smart Client calls it; it returns when the search is done).</summary>
        public void StartSearch(Guid sessionId, CancellationToken cancellationToken, SearchSortOrder sortOrder = SearchSortOrder.TimeDescending)
        {
            Search(new SearchInput(sessionId, SearchScope.FromTime, SearchScope.ToTime, SearchScope.Items, sortOrder), cancellationToken);
        }

        /// <summary>Searches with the order the Smart Client wants; by default the search without an order.</summary>
        protected virtual void Search(SearchInput searchInput, CancellationToken cancellationToken)
        {
            Search(searchInput.SessionId, searchInput.From, searchInput.To, searchInput.Items, cancellationToken);
        }

        protected void FireErrorOccurredEvent(Guid sessionId, SearchError error)
        {
            ErrorOccurred?.Invoke(this, new SearchErrorEventArgs(sessionId, error));
        }

        protected void FireSearchResultsReadyEvent(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            SearchResultsReady?.Invoke(this, new SearchResultsReadyEventArgs(sessionId, new List<SearchResultData>(results)));
        }

        /// <summary>Searches the items over the time span; results are handed on as they are found.</summary>
        protected abstract void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken);
    }
}
