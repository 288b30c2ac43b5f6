/*
 * Registers the forensic search agent with the search platform. It reports a fixed ID and name,
 * builds its filter category once in Init from the forensic filter list, and creates a new
 * ForensicSearchDefinition for each search scope. SearchFilterCategory stays null until Init
 * succeeds. Failures in Init and CreateSearchDefinition are sent to the tracker and are not
 * rethrown.
 */
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.ForensicSearch
{
    public class ForensicSearchAgentPlugin : SearchAgentPlugin
    {
        /// <summary>
        /// Assigned only by Init; the property getter hands it out directly, so it is null before
        /// Init runs or if Init fails.
        /// </summary>
        SearchFilterCategory searchFilterCategory;

        public override Guid Id
        {
            get { return new Guid("1FB0CCF8-BBC1-4AE2-93E3-9E0B34CE57F9"); }
            // The empty setters keep the ID, name and category fixed whatever the base class tries
            // to assign.
            protected set { }
        }

        [System.ComponentModel.Localizable(false)]
        public override string Name
        {
            get { return "TelvonexForensicSearchAgentPlugin"; }
            protected set { }
        }

        public override SearchFilterCategory SearchFilterCategory
        {
            get { return searchFilterCategory; }
            protected set { }
        }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ForensicSearchDefinition(searchScope);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // Callers get null rather than an exception when the definition cannot be built.
                return null;
            }
        }

        public override void Init()
        {
            try
            {
                CustomSearchFilter[] customSearchFilters = ForensicSearchFilterList.GetList().ToArray();
                searchFilterCategory = new OtherSearchFilterCategory(Resources.FsAgentDisplayName, Telvonex.OptimizerCommon.Properties.Resources.Optimizer, customSearchFilters);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
