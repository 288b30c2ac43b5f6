/*
 * Builds the plugin lists that the search host loads: search agents chosen by the stored metadata
 * search configuration, plus fixed user-control and toolbar plugins. Agent creation first checks
 * that SearchFilter exposes a writable Id property; if it does not, it logs an error and returns
 * no agents. The configuration is loaded again on each call.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.OptimizerCommon.Persistence.Stores.MetadataSearchConfig;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchAgentFactory
    {
        public static IEnumerable<SearchAgentPlugin> CreateSearchAgentPlugins(bool showSpeedSearch)
        {
            // The ?. operator yields null when the property is absent, and != true treats both
            // null and read-only as incompatible.
            if (typeof(SearchFilter).GetProperty("Id")?.CanWrite != true) {
                Telvonex.LoggerRegistryConfig.Log.Error("Search plugins not compatible with this version of the VMS client");
                return new List<SearchAgentPlugin>();
            }

            var searchAgentConfiguration = new MetadataSearchConfigurationService().Load();

            var searchAgents = new List<SearchAgentPlugin>();
            if (searchAgentConfiguration.VehicleSearchOptions.Enabled)
            {
                searchAgents.Add(new Lpv.LpvSearchAgentPlugin());
            }
            if (searchAgentConfiguration.ContainerSearchOptions.Enabled)
            {
                searchAgents.Add(new Container.ContainerSearchAgentPlugin());
            }
            if (searchAgentConfiguration.ForensicSearchOptions.Enabled)
            {
                searchAgents.Add(new Telvonex.SearchAgents.ForensicSearch.ForensicSearchAgentPlugin());
            }
            // The speed agent is added when either the stored option or the caller's
            // showSpeedSearch flag is set, so the flag can force it on but never off.
            if (searchAgentConfiguration.ZoneSpeedSearchOptions.Enabled || showSpeedSearch)
            {
                searchAgents.Add(new SpeedSearch.ZoneSpeedSearchAgentPlugin());
            }

            return searchAgents;
        }

        public static IEnumerable<SearchUserControlsPlugin> CreateSearchUserControlsPlugin()
        {
            return new List<SearchUserControlsPlugin>
            {
                new TagUserControlPlugin(),
                new SectorFilterUserControlPlugin(),
                new ColorFilterUserControlPlugin(),
            };
        }

        public static IEnumerable<SearchToolbarPlugin> CreateSearchToolbarPlugin()
        {
            return new List<SearchToolbarPlugin>
            {
                new Toolbar.CreateReportToolbarPlugin(),
            };
        }
    }
}
