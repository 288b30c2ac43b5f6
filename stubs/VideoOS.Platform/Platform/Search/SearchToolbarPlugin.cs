// Stand-in for the VMS SDK (VideoOS.*): the base of a button a plug-in adds to the search results' toolbar. See the README.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace VideoOS.Platform.Search
{
    public abstract class SearchToolbarPlugin
    {
        public abstract Guid Id { get; protected set; }
        public abstract string Name { get; protected set; }

        /// <summary>The search agents whose results show the button (empty: all).</summary>
        public List<Guid> SupportedSearchAgentPluginIds { get; protected set; } = new List<Guid>();

        public ToolbarPluginOverflowMode ToolbarPluginOverflowMode { get; protected set; } = ToolbarPluginOverflowMode.AsNeeded;

        public abstract void Init();

        public virtual void Close()
        {
        }

        public abstract SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance();
    }
}
