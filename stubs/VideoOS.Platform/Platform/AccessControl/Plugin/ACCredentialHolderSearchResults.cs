// Stand-in for the VMS SDK (VideoOS.*): the credential holders found by a search, and whether the search limit cut the list. See the README.
using System.Collections.Generic;
using System.Linq;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public class ACCredentialHolderSearchResults
    {
        public ACCredentialHolderSearchResults(IEnumerable<ACCredentialHolderSearchResult> results, bool isLimitExceeded)
        {
            Results = (results ?? Enumerable.Empty<ACCredentialHolderSearchResult>()).ToList();
            IsLimitExceeded = isLimitExceeded;
        }

        public List<ACCredentialHolderSearchResult> Results { get; }
        public bool IsLimitExceeded { get; }
    }
}
