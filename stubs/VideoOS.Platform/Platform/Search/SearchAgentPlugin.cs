// Stand-in for the VMS SDK (VideoOS.*): the base of a search agent a plug-in registers with the Smart Client's search. See the README.
using System;

namespace VideoOS.Platform.Search
{
    public abstract class SearchAgentPlugin
    {
        public abstract Guid Id { get; protected set; }
        public abstract string Name { get; protected set; }

        /// <summary>The filters the agent offers in the search.</summary>
        public abstract SearchFilterCategory SearchFilterCategory { get; protected set; }

        public abstract void Init();

        public virtual void Close()
        {
        }

        /// <summary>A search over the scope (time span and items) the user chose.</summary>
        public abstract SearchDefinition CreateSearchDefinition(SearchScope searchScope);
    }
}
