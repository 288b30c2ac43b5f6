// Stand-in for the VMS SDK (VideoOS.*): an error a search reports to the Smart Client. See the README.
using System;
using VideoOS.Platform.Search.Errors;

namespace VideoOS.Platform.Search
{
    public class SearchErrorEventArgs : EventArgs
    {
        public SearchErrorEventArgs(Guid sessionId, SearchError error)
        {
            SessionId = sessionId;
            Error = error;
        }

        public Guid SessionId { get; }
        public SearchError Error { get; }
    }
}
