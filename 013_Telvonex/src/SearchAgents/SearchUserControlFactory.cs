/*
 * Builds the search user-control plugins to register, which is just the tag plugin.
 */
using System.Collections.Generic;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchUserControlFactory
    {
        public static IEnumerable<SearchUserControlsPlugin> Create()
        {
            // Each call returns a new list with new plugin instances.
            var plugins = new List<SearchUserControlsPlugin>();
            plugins.Add(new TagUserControlPlugin());
            return plugins;
        }
    }
}
