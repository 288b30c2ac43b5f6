/*
 * Registers the licence plate search agent with the search framework, under a fixed id and name.
 * Init builds the filter category once. It adds the custom filters only when the LPV feature flag
 * is on. CreateSearchDefinition then hands out a new LpvAgentSearchDefinition per search scope.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Lpv;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.EventExplorer.LpvSearchAgent
{
    public class LpvSearchAgentPlugin : SearchAgentPlugin
    {
        private SearchFilterCategory searchFilterCategory;

        public override Guid Id
        {
            get { return new Guid("99ACDCF6-547B-48B7-9E55-EB8E0736A4AD"); }
            // The setter is empty, so the fixed Guid above cannot be replaced.
            protected set { }
        }

        public override string Name { get { return "TelvonexLPVSearchAgentPlugin"; } protected set { } }

        /// <summary>
        /// Stays null until Init succeeds, and also if Init throws.
        /// </summary>
        public override SearchFilterCategory SearchFilterCategory { get { return searchFilterCategory; } protected set { } }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                var result = new LpvAgentSearchDefinition(searchScope);

                return result;
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }

            // Reached only after the constructor threw and the exception was tracked.
            return null; // in case of error
        }

        public override void Init()
        {
            try
            {
                // With the flag off, null is passed instead of the custom filter list.
                var filters = FeatureFlags.LpvSearch ? CustomLpvSearchFilterList.GetList().ToArray() : null;

                searchFilterCategory = new VehicleSearchFilterCategory("License plate", SearchAgents.Properties.Resources.Optimizer, VehicleSearchFilterCategory.StandardSearchFilters.LicensePlate, filters);
            }
            catch (Exception ex) { Tracker.Instance.TrackException(ex); }
        }
    }
}
