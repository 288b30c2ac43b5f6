/*
 * Builds the displayed properties of one search result from its name/value metadata items. Each
 * item is looked up by name among the ExtendedAcapFilterDefinition entries of the result's
 * AcapDefinition. Matched items become properties labelled with the filter type's Description text
 * and valued through the definition's converter. Items with no matching definition are left out.
 */
using Telvonex.TelvonexDoorStation.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents
{
    public class AcapSearchResultData : SearchResultData
    {
        private List<SimpleItem> simpleItems;
        private AcapDefinition acap;

        public AcapSearchResultData(System.Guid id, List<SimpleItem> simpleItems, AcapDefinition acap) : base(id) 
        {
            this.simpleItems = simpleItems;
            this.acap = acap;
        } 

        /// <summary>
        /// The work is synchronous and the result is wrapped in a completed task; the cancellation
        /// token is not checked.
        /// </summary>
        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            Collection<ResultProperty> resultProperties = new Collection<ResultProperty>();

            foreach (var item in simpleItems)
            {
                // When the app defines the same metadata key twice, the first definition wins and
                // sets the label and converter.
                var knownProperty = acap.FilterDefinitions
                                    .OfType<ExtendedAcapFilterDefinition>()
                                    .FirstOrDefault(f => f.MetadataKey == item.Name);

                // Definitions of other AcapFilterDefinition types are skipped by OfType, so their
                // keys never match here.
                if (knownProperty != null)
                {
                    // EnumHelper gives the Description attribute text of the filter type, or its
                    // enum name if it has none.
                    resultProperties.Add(new ResultProperty(EnumHelper.GetDescription(knownProperty.FilterType), knownProperty.GetValue(item.Value)));
                }
            }
            return Task.FromResult((ICollection<ResultProperty>)resultProperties);
        }

    }
}
