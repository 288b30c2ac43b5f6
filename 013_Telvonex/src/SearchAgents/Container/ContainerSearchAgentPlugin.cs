/*
 * Registers the container search with the platform. Init builds the filter category from the
 * configured container filters, and CreateSearchDefinition makes a new search definition for each
 * search scope.
 */
using Telvonex.ApplicationTracking;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.Container
{
    // This is the top level class that handles the container search plugin.
    // Most work is done in ContainerAgentSearchDefinition and its related classes.
    public class ContainerSearchAgentPlugin : SearchAgentPlugin
    {
        private SearchFilterCategory searchFilterCategory;

        /// <summary>
        /// The setters are empty, so the id and name stay fixed whatever a caller assigns.
        /// </summary>
        public override Guid Id { get => new Guid("A66A01B9-4E32-4C25-A5F9-1B213D4E00DF"); protected set { } }

        [Localizable(false)]
        public override string Name { get => "TelvonexContainerSearchAgentPlugin"; protected set { } }

        /// <summary>
        /// Null until Init has built the category, and it stays null if building fails.
        /// </summary>
        public override SearchFilterCategory SearchFilterCategory { get => this.searchFilterCategory; protected set { } }

        /// <summary>
        /// A failure during construction is tracked and returned to the caller as null instead of
        /// an exception.
        /// </summary>
        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
        {
            try
            {
                return new ContainerAgentSearchDefinition(searchScope);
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
                // The filter list is cached after its first load, so the category shows the
                // filters enabled at that moment.
                CustomSearchFilter[] filterArray = ContainerSearchFilterList.GetList().ToArray();
                this.searchFilterCategory = new OtherSearchFilterCategory(
                    Resources.ContainerAgentDisplayName, 
                    OptimizerCommon.Properties.Resources.Optimizer, 
                    filterArray);
            }
            catch (Exception exception)
            {
                Tracker.Instance.TrackException(exception);
            }
        }
    }
}
