// Stand-in for the VMS SDK (VideoOS.*): the results a search hands on. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Search
{
    public class SearchResultsReadyEventArgs : EventArgs
    {
        public SearchResultsReadyEventArgs(Guid sessionId, List<SearchResultData> results)
        {
            SessionId = sessionId;
            Results = results;
        }

        public Guid SessionId { get; }
        public List<SearchResultData> Results { get; }
    }
}
