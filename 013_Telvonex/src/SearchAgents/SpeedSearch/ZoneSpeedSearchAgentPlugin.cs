/*
 * Registers a zone speed search agent with the platform's search framework. Init builds the filter
 * category from the list that ZoneSpeedSearchData produces. CreateSearchDefinition then makes one
 * ZoneSpeedSearchDefinition for each search scope. SearchFilterCategory stays null until Init
 * succeeds, and both methods track and swallow their exceptions.
 */
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.ComponentModel;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.SpeedSearch
{
    public class ZoneSpeedSearchAgentPlugin : SearchAgentPlugin
    {
        /// <summary>
        /// The Id is a fixed GUID, and the empty setter silently ignores any assignment.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("DA861465-8770-4F0F-8D21-EAE39477F298");
            }
            protected set { }
        }

        [Localizable(false)]
        public override string Name
        {
            get
            {
                return "TelvonexSpeedSearchAgentPlugin";
            }
            protected set { }
        }

        /// <summary>
        /// Stays null if Init has not run or if it threw before the assignment.
        /// </summary>
        private SearchFilterCategory searchFilterCategory;

        public override SearchFilterCategory SearchFilterCategory
        {
            get { return this.searchFilterCategory; }
            protected set { }
        }

        /// <summary>
        /// On failure the exception is tracked and null is returned instead of being thrown to the
        /// host.
        /// </summary>
        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ZoneSpeedSearchDefinition(searchScope);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
                return null;
            }
        }

        public override void Init()
        {
            try
            {
                var searchFilters = ZoneSpeedSearchData.GetFilterList();

                // The category combines the localized display name, the shared optimizer icon and
                // the filters enabled in the saved configuration.
                this.searchFilterCategory = new OtherSearchFilterCategory(Resources.SpeedSearchAgentDisplayName, Telvonex.OptimizerCommon.Properties.Resources.Optimizer, searchFilters);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
